/*
 * Holds one car park, filled by Newtonsoft.Json from the server's field names, plus display values
 * computed on each read. Estado, PlazasLibresFormato and IconoPlazasColor all derive from
 * PlazasLibres. IconoPlazasColor and Fondo look up colours in Application.Current.Resources, so
 * they need the running app and its resources. Within this class, only the IsSelected setter
 * raises PropertyChanged, and it raises it for Fondo, so a list row can repaint its background
 * when it is selected.
 */
using Pegasus.Griffin.Recursos;
using Newtonsoft.Json;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Pegasus.Griffin
{
    /// <summary>
    /// Aparcamiento con su posición, plazas y servicios, tal como lo muestra el localizador
    /// </summary>
    public class Aparcamiento : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field for IsSelected, so that the setter can raise the change for Fondo.
        /// </summary>
        private bool _isSelected;

        /// <summary>
        /// Identificador del aparcamiento
        /// </summary>
        [JsonProperty(PropertyName = "CarParkId")]
        public int Id { set; get; }

        [JsonProperty(PropertyName = "Name")]
        public string Nombre { set; get; }

        [JsonProperty(PropertyName = "Description")]
        public string Descripcion { set; get; }

        [JsonProperty(PropertyName = "CityName")]
        public string NombreCiudad { set; get; }

        /// <summary>
        /// Latitud y longitud del aparcamiento
        /// </summary>
        [JsonProperty(PropertyName = "GeoLocationX")]
        public decimal GeoLocationX { set; get; }
        [JsonProperty(PropertyName = "GeoLocationY")]
        public decimal GeoLocationY { set; get; }

        [JsonProperty(PropertyName = "Spaces")]
        public int Plazas { set; get; }
        /// <summary>
        /// Drives Estado, PlazasLibresFormato and IconoPlazasColor. Any value of zero or below
        /// counts as full, giving Completo and MenuRojo. Setting this property raises no
        /// PropertyChanged, so bound views are not told when it changes.
        /// </summary>
        [JsonProperty(PropertyName = "FreeSpaces")]
        public int PlazasLibres { set; get; }
        [JsonProperty(PropertyName = "ReceivesFreeSpaces")]
        public bool RecibePlazasLibres { set; get; }

        [JsonProperty(PropertyName = "Address")]
        public string Direccion { set; get; }
        [JsonProperty(PropertyName = "Contact")]
        public string Contacto { set; get; }
        [JsonProperty(PropertyName = "Clearance")]
        public string Galibo { set; get; }

        [JsonProperty(PropertyName = "CarSpaces")]
        public int PlazasCoche { set; get; }
        [JsonProperty(PropertyName = "DisabledSpaces")]
        public int PlazasCocheDiscapacitados { set; get; }
        [JsonProperty(PropertyName = "ElectricSpaces")]
        public int PlazasCocheElectrico { set; get; }
        [JsonProperty(PropertyName = "MotorbikeSpaces")]
        public int PlazasMoto { set; get; }

        [JsonProperty(PropertyName = "Rate")]
        public string Tarifa { set; get; }
        [JsonProperty(PropertyName = "UsesEvteren")]
        public bool UsaEVTEREN { set; get; }

        /// <summary>
        /// Libre con plazas libres, Completo sin ellas, con el color de IconoPlazasColor
        /// </summary>
        public string Estado => PlazasLibres > 0 ? Language.Localizador_Libre : Language.Localizador_Completo;

        /// <summary>
        /// Servicios del aparcamiento
        /// </summary>
        [JsonProperty(PropertyName = "Characteristics")]
        public List<Caracteristica> Caracteristicas { set; get; }

        /// <summary>
        /// Plazas libres con su texto
        /// </summary>
        public string PlazasLibresFormato => $"{PlazasLibres} {Language.Localizador_PlazasLibres}";

        /// <summary>
        /// Verde con plazas libres, rojo sin ellas
        /// </summary>
        public Color IconoPlazasColor => PlazasLibres > 0 ? (Color)Application.Current.Resources["MenuVerde"] : (Color)Application.Current.Resources["MenuRojo"];

        /// <summary>
        /// Selection state for the list; it has no JsonProperty name.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            // Raises the change for Fondo rather than IsSelected, because Fondo is the value that
            // depends on it. It fires even when the new value equals the old one.
            set { _isSelected = value; OnPropertyChanged("Fondo"); }
        }

        /// <summary>
        /// Looks the colour up again on each read: Seleccionado when selected, FormLista otherwise.
        /// </summary>
        public Color Fondo => IsSelected ? (Color)Application.Current.Resources["Seleccionado"] : (Color)Application.Current.Resources["FormLista"];

        /// <summary>
        /// CallerMemberName fills in the calling member's name when no argument is passed. A
        /// property setter that calls this with no argument therefore reports that property.
        /// </summary>
        public void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string property = null)
        {
            // With no subscribers, the null-conditional call does nothing.
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(property));
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    }
}

/*
 * Describes one charging device as read from the API and turns its flags into display colours
 * taken from Application.Current.Resources.
 */
using Newtonsoft.Json;

using Xamarin.Forms;

namespace Pegasus.Griffin.Models
{
    public class Dispositivo
    {
        [JsonProperty(PropertyName = "DeviceId")]
        public int IdDispositivo { get; set; }
        [JsonProperty(PropertyName = "DeviceNumber")]
        public int NumeroDispositivo { get; set; }
        [JsonProperty(PropertyName = "CarParkId")]
        public int IdParking { get; set; }
        [JsonProperty(PropertyName = "Name")]
        public string Nombre { get; set; }
        [JsonProperty(PropertyName = "ShortName")]
        public string NombreCorto { get; set; }
        [JsonProperty(PropertyName = "IpAddress")]
        public string DireccionIP { get; set; }
        [JsonProperty(PropertyName = "Occupied")]
        public bool Ocupado { get; set; }
        [JsonProperty(PropertyName = "Connected")]
        public bool Conectado { get; set; }
        [JsonProperty(PropertyName = "Enabled")]
        public bool Activado { get; set; }
        /// <summary>
        /// A device is available only when it is not occupied and is connected; Activado plays no
        /// part here.
        /// </summary>
        public bool Disponible
        {
            get { return !Ocupado && Conectado; }
        }
        public bool Seleccionado { get; set; }
        /// <summary>
        /// The checks run in order, so a disabled device is MenuGris even when occupied. An enabled
        /// device that is occupied or disconnected is MenuNaranja; otherwise it is MenuVerde.
        /// </summary>
        public Color ColorIconoCargador
        {
            get
            {
                if (!Activado) return (Color)Application.Current.Resources["MenuGris"];
                if (!Disponible) return (Color)Application.Current.Resources["MenuNaranja"];
                return (Color)Application.Current.Resources["MenuVerde"];
            }
        }
        /// <summary>
        /// Reads Seleccionado on each get and returns the Seleccionado resource when selected,
        /// FormLista otherwise.
        /// </summary>
        public Color ColorSeleccionado
        {
            get
            {
                if (!Seleccionado) return (Color)Application.Current.Resources["FormLista"];
                return (Color)Application.Current.Resources["Seleccionado"];
            }
        }
    }
}

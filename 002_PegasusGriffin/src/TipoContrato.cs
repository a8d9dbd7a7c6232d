using Pegasus.Griffin.Recursos;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Pegasus.Griffin
{
    /// <summary>
    /// Tipo de contrato
    /// </summary>
    public class TipoContrato
    {
        /// <summary>
        /// Breve descripcion
        /// </summary>
        [JsonProperty(PropertyName = "Description")]
        public string Descripcion { get; set; }
        /// <summary>
        /// Nombre del contrato
        /// </summary>
        [JsonProperty(PropertyName = "Name")]
        public string Nombre { get; set; }
        /// <summary>
        /// Precio del contrato
        /// </summary>
        public decimal Precio => ValidezContratos.Precio;
        /// <summary>
        /// Identificador del tipo
        /// </summary>
        [JsonProperty(PropertyName = "ContractId")]
        public int TipoId { set; get; }
        /// <summary>
        /// Precio formateado
        /// </summary>
        public string PrecioFormato => ModGlobal.PaisActual.FormatearImporte(Precio);
        /// <summary>
        /// Validez del contrato
        /// </summary>
        [JsonProperty(PropertyName = "Duration")]
        public int Duracion { set; get; }
        /// <summary>
        /// Identificador del tipo de contrato
        /// </summary>
        [JsonProperty(PropertyName = "ContractTypeId")]
        public int TipoContratoId { set; get; }
        /// <summary>
        /// Fecha desde la que dispone de validez este contrato
        /// </summary>
        [JsonProperty(PropertyName = "ContractsValidFrom")]
        public ValidezContrato ValidezContratos { set; get; }

        /// <summary>
        /// Out-of-stock types stay listed but are shown greyed through ColorStock.
        /// </summary>
        [JsonProperty(PropertyName = "OutOfStock")]
        public bool FueraDeStock{ set; get; }

        /// <summary>
        /// Grey marks an out-of-stock type, the normal text colour otherwise.
        /// </summary>
        public Color ColorStock => FueraDeStock ? (Color)Application.Current.Resources["MenuGris"] : (Color)Application.Current.Resources["FormTexto1"];

        /// <summary>
        /// Pickers and lists show the contract name.
        /// </summary>
        public override string ToString()
        {
            return Nombre;
        }
    }
}

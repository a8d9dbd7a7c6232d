using Newtonsoft.Json;
using Pegasus.Griffin.ReglasValidacion;

namespace Pegasus.Griffin.Models.RequestModels
{
    /// <summary>
    /// Request utilizada para la actualización del idioma del cliente
    /// </summary>
    public class ActualizarIdiomaRequest
    {

        /// <summary>
        /// Serialized as CultureId; the property name must stay as it is for the server.
        /// </summary>
        [JsonProperty(PropertyName = "CultureId")]
        public string CultureId { get; set; }
    }
}

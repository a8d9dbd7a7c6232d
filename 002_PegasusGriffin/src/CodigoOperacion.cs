using Newtonsoft.Json;

namespace Pegasus.Griffin
{
    /// <summary>
    /// Respuesta del servidor
    /// </summary>
    public class CodigoOperacion
    {
        /// <summary>
        /// Id de la operación
        /// </summary>
        [JsonProperty(PropertyName = "Code")]
        public string Codigo { get; set; }

        /// <summary>
        /// Mensaje de la respuesta
        /// </summary>
        [JsonProperty(PropertyName = "Message")]
        public string Mensaje { get; set; }

        /// <summary>
        /// Maps the server code through ModGlobal.CODIGOERROR. Any code not in that table gives -1.
        /// </summary>
        public int Operacion { get { return ModGlobal.CODIGOERROR.ContainsKey(Codigo) ? ModGlobal.CODIGOERROR[Codigo] : -1; } }

        /// <summary>
        /// Only the exact string "0" counts as success.
        /// </summary>
        public bool EsCorrecto { get { return Codigo=="0"; } }
    }
}

using Newtonsoft.Json;

namespace Pegasus.Griffin
{
    /// <summary>
    /// Payment as sent or received by the server; property names map to its JSON keys.
    /// </summary>
    public class Pago
    {
        /// <summary>
        /// Identificador del pago
        /// </summary>
        [JsonProperty(PropertyName = "PaymentId")]
        public long PagoId { set; get; }
        /// <summary>
        /// Tipo del pago
        /// </summary>
        [JsonProperty(PropertyName = "PaymentTypeId")]
        public int TipoId { set; get; }
        /// <summary>
        /// Valor del pago
        /// </summary>
        [JsonProperty(PropertyName = "Amount")]
        public double Valor { set; get; }
        /// <summary>
        /// Identificador del método de pago usado para realizar las peticiones
        /// </summary>
        [JsonProperty(PropertyName = "Identifier")]
        public long MetodoPagoId { set; get; }
    }
}

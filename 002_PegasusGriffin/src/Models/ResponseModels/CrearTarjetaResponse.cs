/*
 * Result of creating a card, whose AddonResponse JSON object carries the 3-D Secure details.
 */
using Newtonsoft.Json;

namespace Pegasus.Griffin.Models.ResponseModels
{
    public class CrearTarjetaResponse
    {
        [JsonProperty(PropertyName = "AddonResponse")]
        public Tarjeta3DSInfo Tarjeta3DSInfo { get; set; }

    }

    /// <summary>
    /// Property names match the JSON keys directly: the 3-D Secure flag, transaction id, version
    /// bounds as strings, and the method URL with its encoded data.
    /// </summary>
    public class Tarjeta3DSInfo
    {
        public bool Has3DSecure { get; set; }
        public string TransactionId { get; set; }
        public string DSMinVersion { get; set; }
        public string DSMaxVersion { get; set; }
        public string ACSMinVersion { get; set; }
        public string ACSMaxVersion { get; set; }
        public string ACSMethodUrl { get; set; }
        public string ACSMethodEncodedData { get; set; }

        public Tarjeta3DSInfo()
        {

        }

    }
}

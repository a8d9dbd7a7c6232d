/*
 * Holds a purchase reference, a type and an id, serialized under the JSON names TypeId and
 * PurchaseId.
 */
using Newtonsoft.Json;

namespace Pegasus.Griffin
{
    public class CompraRequest
    {
        [JsonProperty(PropertyName = "TypeId")]
        public int Tipo { get; set; }

        [JsonProperty(PropertyName = "PurchaseId")]
        public long Id { get; set; }
    }
}

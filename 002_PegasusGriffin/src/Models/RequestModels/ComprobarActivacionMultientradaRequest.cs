/*
 * Holds an int contract id and a long client plate id, serialized as ContractId and
 * ClientsPlateId.
 */
using Newtonsoft.Json;

namespace Pegasus.Griffin.Models.RequestModels
{
    public class ComprobarActivacionMultientradaRequest
    {
        [JsonProperty(PropertyName = "ContractId")]
        public int ContractId { get; set; }

        [JsonProperty(PropertyName = "ClientsPlateId")]
        public long ClientsPlateId { get; set; }
    }
}

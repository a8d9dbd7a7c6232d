/*
 * Maps one page of transits from a JSON reply, with the page count read from "MaxPages".
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Pegasus.Griffin
{
    public class TransitosResponse
    {
        [JsonProperty(PropertyName = "Transits")]
        public List<Transito> Transitos { get; set; }
        [JsonProperty(PropertyName = "MaxPages")]
        public int MaxPaginas { get; set; }
    }
}

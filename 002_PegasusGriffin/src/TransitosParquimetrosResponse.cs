/*
 * Maps one page of parking meter transits from a JSON reply, with the page count read from
 * "MaxPages".
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Pegasus.Griffin
{
    public class TransitosParquimetrosResponse
    {
        [JsonProperty(PropertyName = "Transits")]
        public List<TransitoParquimetro> Transitos { get; set; }
        [JsonProperty(PropertyName = "MaxPages")]
        public int MaxPaginas { get; set; }
    }
}

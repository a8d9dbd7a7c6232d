/*
 * Maps one page of fines from a JSON reply, with the page count read from "MaxPages".
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Pegasus.Griffin
{
    public class MultasResponse
    {
        [JsonProperty(PropertyName = "Fines")]
        public List<Multa> Multas { get; set; }
        [JsonProperty(PropertyName = "MaxPages")]
        public int MaxPaginas { get; set; }
    }
}

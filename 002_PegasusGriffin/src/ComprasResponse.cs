/*
 * Maps one page of purchases from a JSON reply, with the page count read from "MaxPages".
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Pegasus.Griffin
{
    public class ComprasResponse
    {
        [JsonProperty(PropertyName = "Purchases")]
        public List<Compra> Compras { get; set; }
        [JsonProperty(PropertyName = "MaxPages")]
        public int MaxPaginas { get; set; }
    }
}

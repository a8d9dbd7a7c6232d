/*
 * Maps one page of contract types from a JSON reply, with the page count read from "MaxPages".
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Pegasus.Griffin
{
    public class CompraContratosResponse
    {
        [JsonProperty(PropertyName = "Contracts")]
        public List<TipoContrato> Contratos { get; set; }
        [JsonProperty(PropertyName = "MaxPages")]
        public int Paginas { get; set; }
    }
}

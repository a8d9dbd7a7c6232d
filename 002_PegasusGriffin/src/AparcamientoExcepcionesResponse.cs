/*
 * Holds one page of excluded parking entries read from the "Exceptions" key, with the page count
 * taken from "MaxPages".
 */
using Newtonsoft.Json;


namespace Pegasus.Griffin
{
    public class AparcamientoExcepcionesResponse
    {
        [JsonProperty(PropertyName = "Exceptions")]
        public System.Collections.Generic.List<AparcamientoExcluido> Aparcamientos { get; set; }
        [JsonProperty(PropertyName = "MaxPages")]
        public int MaxPaginas { get; set; }
    }
}

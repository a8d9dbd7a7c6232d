/*
 * Maps one region entry, "RegionId" to Id and "Name" to Nombre.
 */
using Newtonsoft.Json;

namespace Pegasus.Griffin
{
    public class RegionResponse
    {
        [JsonProperty(PropertyName = "RegionId")]
        public int Id { get; set; }
        [JsonProperty(PropertyName = "Name")]
        public string Nombre { get; set; }
    }
}

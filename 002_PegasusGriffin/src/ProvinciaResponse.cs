/*
 * Maps one province entry, "ProvinceId" to Id and "Name" to Nombre.
 */
using Newtonsoft.Json;

namespace Pegasus.Griffin
{
    public class ProvinciaResponse
    {
        [JsonProperty(PropertyName = "ProvinceId")]
        public int Id { get; set; }
        [JsonProperty(PropertyName = "Name")]
        public string Nombre { get; set; }
    }
}

/*
 * Maps one country entry, "CountryId" to Id and "Name" to Nombre.
 */
using Newtonsoft.Json;

namespace Pegasus.Griffin
{
    public class PaisResponse
    {
        [JsonProperty(PropertyName = "CountryId")]
        public int Id { get; set; }
        [JsonProperty(PropertyName = "Name")]
        public string Nombre { get; set; }
    }
}

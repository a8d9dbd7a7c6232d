/*
 * Maps one city entry, "CityId" to Id and "Name" to Nombre.
 */
using Newtonsoft.Json;


namespace Pegasus.Griffin
{
    public class CiudadResponse
    {
        [JsonProperty(PropertyName = "CityId")]
        public int Id { get; set; }
        [JsonProperty(PropertyName = "Name")]
        public string Nombre { get; set; }
    }
}

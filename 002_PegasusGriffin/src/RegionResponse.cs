using Newtonsoft.Json;
using Pegasus.Griffin.DataBase.Repositorios;
using Pegasus.Griffin.DataBase.Tablas;
using Pegasus.Griffin.Modulos;
using Pegasus.Griffin.TO.TOS;

namespace Pegasus.Griffin
{
    /// <summary>
    /// Region entry. Region in the billing and profile data holds this Id.
    /// </summary>
    public class RegionResponse
    {
        [JsonProperty(PropertyName = "RegionId")]
        public int Id { get; set; }
        [JsonProperty(PropertyName = "Name")]
        public string Nombre { get; set; }
    }
}

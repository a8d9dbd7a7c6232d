using Newtonsoft.Json;
using Pegasus.Griffin.DataBase.Repositorios;
using Pegasus.Griffin.DataBase.Tablas;
using Pegasus.Griffin.Modulos;
using Pegasus.Griffin.TO.TOS;


namespace Pegasus.Griffin
{
    /// <summary>
    /// City entry returned by the server. Ciudad in FacturacionResponse and PerfilResponse holds
    /// this Id.
    /// </summary>
    public class CiudadResponse
    {
        [JsonProperty(PropertyName = "CityId")]
        public int Id { get; set; }
        [JsonProperty(PropertyName = "Name")]
        public string Nombre { get; set; }
    }
}

using Newtonsoft.Json;

namespace Pegasus.Griffin
{
    /// <summary>
    /// Aparcamiento o parquímetro reducido a su identificador y nombre, para listas y selectores
    /// </summary>
    public class AparcamientoSimplificado
    {
        [JsonProperty(PropertyName = "CarParkId")]
        public int Id { set; get; }

        [JsonProperty(PropertyName = "Name")]
        public string Nombre { set; get; }

        /// <summary>
        /// Pickers and lists show the name.
        /// </summary>
        public override string ToString()
        {
            return Nombre;
        }
    }
}

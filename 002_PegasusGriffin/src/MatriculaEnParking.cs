using Pegasus.Griffin.Recursos;
using Newtonsoft.Json;

namespace Pegasus.Griffin
{
    /// <summary>
    /// Representa una matricula que tiene una sesión abierta
    /// </summary>
    public class MatriculaEnParking : Matricula
    {
        /// <summary>
        /// Id del parking donde se encuentra
        /// </summary>
        [JsonProperty(PropertyName = "CarParkId")]
        public int IdParking { set; get; }

        /// <summary>
        /// Constructor que genera una instancia de la matricula con todos los datos vacios
        /// </summary>
        public MatriculaEnParking() : base()
        {

        }
    }
}

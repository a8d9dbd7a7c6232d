using Newtonsoft.Json;

namespace Pegasus.Griffin
{
    /// <summary>
    /// Aparcamiento en el que una matrícula del cliente no se usa
    /// </summary>
    public class AparcamientoExcluido
    {
        [JsonProperty(PropertyName = "Id")]
        public long Id { set; get; }

        [JsonProperty(PropertyName = "CarParkId")]
        public int IdAparcamiento { set; get; }

        [JsonProperty(PropertyName = "ClientsPlateId")]
        public long IdMatricula { set; get; }

        /// <summary>
        /// Nombre del aparcamiento; la vista lo vuelve a tomar de la lista de aparcamientos
        /// </summary>
        [JsonProperty(PropertyName = "CarParkName")]
        public string Aparcamiento { set; get; }

        /// <summary>
        /// Número de la matrícula; la vista lo vuelve a tomar de la lista de matrículas
        /// </summary>
        [JsonProperty(PropertyName = "ClientsPlateNumber")]
        public string Matricula { set; get; }
    }
}

/*
 * Maps a JSON reply whose "Characteristics" array fills Caracteristicas; if the key is absent, the
 * list stays null.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Pegasus.Griffin
{
    public class CaracteristicasResponse
    {
        /// <summary>
        /// Características del parking
        /// </summary>
        [JsonProperty(PropertyName = "Characteristics")]
        public List<Caracteristica> Caracteristicas { get; set; }
    }
}

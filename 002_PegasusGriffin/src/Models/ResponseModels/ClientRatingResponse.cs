using Newtonsoft.Json;
using System;

namespace Pegasus.Griffin.Models.ResponseModels
{
    /// <summary>
    /// Clase que define el objeto de respuesta al obtener la valoración del cliente
    /// de la Api
    /// </summary>
    public class ClientRatingResponse
    {
        /// <summary>
        /// Propiedad que define la opción optada por el cliente
        /// </summary>
        [JsonProperty(PropertyName = "RatingChoice")]
        public string Eleccion { get; set; }

        /// <summary>
        /// Fecha donde aparecerá el próximo mensaje
        /// </summary>
        [JsonProperty(PropertyName = "NextRating")]
        public DateTime ProximaFecha { get; set; }
    }
}

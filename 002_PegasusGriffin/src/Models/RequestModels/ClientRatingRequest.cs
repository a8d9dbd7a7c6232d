/*
 * Carries a rating choice and the next rating date, serialized under English JSON names.
 */
using Newtonsoft.Json;
using System;

namespace Pegasus.Griffin.Models.RequestModels
{
    public class ClientRatingRequest
    {
        [JsonProperty(PropertyName = "RatingChoice")]
        public string Eleccion { get; set; }

        [JsonProperty(PropertyName = "NextRating")]
        public DateTime ProximaFecha { get; set; }
    }
}

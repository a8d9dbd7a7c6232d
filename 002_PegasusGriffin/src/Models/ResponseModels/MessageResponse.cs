/*
 * A message with a title, a body and an optional display window. The window bounds are UTC and
 * nullable, so missing values stay null rather than defaulting.
 */
using Newtonsoft.Json;
using System;

namespace Pegasus.Griffin.Models.ResponseModels
{
    public class MessageResponse
    {
        [JsonProperty(PropertyName = "MessageId")]
        public int IdMensaje { get; set; }
        [JsonProperty(PropertyName = "Title")]
        public string Titulo { get; set; }
        [JsonProperty(PropertyName = "Message")]
        public string Mensaje { get; set; }
        [JsonProperty(PropertyName = "StartDisplayDateUTC")]
        public DateTime? FechaInicioUTC { get; set; }
        [JsonProperty(PropertyName = "EndDisplayDateUTC")]
        public DateTime? FechaFinUTC { get; set; }
    }
}

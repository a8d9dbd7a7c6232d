using Newtonsoft.Json;
using System.Collections.Generic;

namespace Pegasus.Griffin
{
    /// <summary>
    /// Clase que representa una notificacion
    /// </summary>
    public class NotificacionResponse
    {
        /// <summary>
        /// Lista de notificaciones
        /// </summary>
        [JsonProperty(PropertyName = "Notifications")]
        public List<Notificacion> Notificaciones { get; set; }
    }
}

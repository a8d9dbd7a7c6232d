using Pegasus.Griffin.Recursos;
using Newtonsoft.Json;
using System;

namespace Pegasus.Griffin
{
    /// <summary>
    /// Notificación que recibe el dispositivo del cliente
    /// </summary>
    public class Notificacion
    {
        /// <summary>
        /// Mensaje que contiene
        /// </summary>
        [JsonProperty(PropertyName = "Message")]
        public string Descripcion { set; get; }

        /// <summary>
        /// Título de la notificación
        /// </summary>
        public string Titulo { set; get; }

        /// <summary>
        /// Fecha en la que se le envió la notificación al cliente
        /// </summary>
        [JsonProperty(PropertyName = "DateSent")]
        public DateTime FechaEnvio { set; get; }

        /// <summary>
        /// Si la notificación está leida o no
        /// </summary>
        public bool Leida { set; get; }

        /// <summary>
        /// Si la notificación está sin leer
        /// </summary>
        public bool SinLeer => !Leida;

        /// <summary>
        /// Fecha en formato de la app
        /// </summary>
        public string Fecha => ModGlobal.IdiomaActual.FormatearFecha(FechaEnvio, DateTimeFormatOptions.Full);

        /// <summary>
        /// Id de la notificación
        /// </summary>
        [JsonProperty(PropertyName = "NotificationId")]
        public int Id { set; get; }
    }
}

/*
 * Holds one charging session as the API sends it, with Newtonsoft.Json mapping each English JSON
 * name onto a property through JsonProperty. Two read-only properties derive display state:
 * Duracion formats MinutosDuracion once a start date exists, and Finished reports whether an end
 * date arrived. The start, end and UTC start dates are nullable, so an absent or null JSON value
 * leaves them null.
 */
using Newtonsoft.Json;
using Pegasus.Griffin.Recursos;
using System;
using Newtonsoft.Json.Linq;

namespace Pegasus.Griffin.Models
{
    public class Carga
    {
        [JsonProperty(PropertyName = "ChargeId")]
        public int IdCarga { get; set; }
        [JsonProperty(PropertyName = "CarParkName")]
        public string Aparcamiento { get; set; }
        [JsonProperty(PropertyName = "StartDate")]
        public DateTime? FechaInicio { get; set; }
        [JsonProperty(PropertyName = "StartDateUTC")]
        public DateTime? FechaInicioUTC { get; set; }
        [JsonProperty(PropertyName = "ChargerSpeed")]
        public decimal Velocidad { get; set; }
        [JsonProperty(PropertyName = "DeviceName")]
        public string NombreDispositivo { get; set; }
        [JsonProperty(PropertyName = "DeviceId")]
        public int DispositivoId { get; set; }
        [JsonProperty(PropertyName = "ChargeCapacity")]
        public int CapacidadDispositivo { get; set; }
        [JsonProperty(PropertyName = "ClientsPlateNumber")]
        public string Matricula { get; set; }
        [JsonProperty(PropertyName = "ClientsPlateId")]
        public Int64 MatriculaId { get; set; }
        [JsonProperty(PropertyName = "Amount")]
        public decimal Coste { get; set; }
        [JsonProperty(PropertyName = "EndDate")]
        public DateTime? FechaFin { get; set; }
        [JsonProperty(PropertyName = "Minutes")]
        public int Minutos { get; set; }
        [JsonProperty(PropertyName = "ErrorDescription")]
        public string Error { get; set; }
        [JsonProperty(PropertyName = "MinutesDuration")]
        public int MinutosDuracion { get; set; }
        /// <summary>
        /// For example, 135 minutes gives 2 hours and 15 minutes, "02:15", while 6000 minutes gives
        /// "100:00", since {0:00} only pads. Until FechaInicio is set it returns the localized
        /// NuevaCarga_NoIniciada text, even if MinutosDuracion is non-zero.
        /// </summary>
        public string Duracion
        {
            get
            {
                if (FechaInicio != null)
                {
                    int hours = MinutosDuracion / 60;
                    int minutes = MinutosDuracion - hours * 60;
                    return string.Format("{0:00}:{1:00}", hours, minutes);
                }
                else return Recursos.Language.NuevaCarga_NoIniciada;
            }
        }
        public bool Finished
        {
            // Finished once FechaFin is set.
            get { return FechaFin != null; }
        }
        [JsonProperty(PropertyName = "UsedKW")]
        public decimal Consumo { get; set; }


        [JsonProperty(PropertyName ="ChargerSpeedFormat")]
        public decimal VelocidadFormato { get; set; }

        [JsonProperty(PropertyName = "ChargeCapacityFormat")]
        public decimal CapacidadDispositivoFormato { get; set; }
    }

}

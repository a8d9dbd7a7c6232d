/*
 * Request body for listing charges between FechaInicio and FechaFin, optionally only unfinished
 * ones, with CurrentReg and Registers sent alongside; each property is written under its
 * JsonProperty name.
 */
using Newtonsoft.Json;
using System;

namespace Pegasus.Griffin.Models
{
    public class FiltroCargasRequest : APIRequest
    {
        [JsonProperty("StartDate")]
        public DateTime FechaInicio { get; set; }

        [JsonProperty("EndDate")]
        public DateTime FechaFin { get; set; }

        [JsonProperty("OnlyUnfinished")]
        public bool Abiertas { get; set; }

        [JsonProperty("CurrentReg")]
        public int RegistroActual { get; set; }

        [JsonProperty("Registers")]
        public int Registros { get; set; }
    }
}

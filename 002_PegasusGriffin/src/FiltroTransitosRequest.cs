/*
 * Carries a start date, an end date and the CurrentReg and RegsByPage counters as plain
 * auto-properties, with no ObjetoValidable wrappers or rules.
 */
using Newtonsoft.Json;
using System;

namespace Pegasus.Griffin
{
    public class FiltroTransitosRequest : APIRequest
    {
        [JsonProperty("CurrentReg")]
        public int CurrentReg { get; set; }

        [JsonProperty("StartDate")]
        public DateTime FechaInicio { get; set; }

        [JsonProperty("EndDate")]
        public DateTime FechaFin { get; set; }

        [JsonProperty("RegsByPage")]
        public int RegsByPage { get; set; }
    }
}

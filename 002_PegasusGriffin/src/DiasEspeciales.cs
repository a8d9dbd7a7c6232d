/*
 * Holds one special-date record read from JSON with Newtonsoft.Json, and binds each property to a
 * key of the same name.
 */
using System;
using Newtonsoft.Json;

namespace Pegasus.Griffin
{
    public class DiasEspeciales
    {
        #region propiedades

        [JsonProperty(PropertyName = "SpecialDateId")]
        public long SpecialDateId { get; set; }

        [JsonProperty(PropertyName = "CarParkGroupId")]
        public int CarParkGroupId { get; set; }

        [JsonProperty(PropertyName = "SpecialDate")]
        public DateTime SpecialDate { get; set; }

        /// <summary>
        /// Day and DayName come as separate keys, and nothing here checks them against SpecialDate.
        /// </summary>
        [JsonProperty(PropertyName = "Day")]
        public int Day { get; set; }

        [JsonProperty(PropertyName = "DayName")]
        public string DayName { get; set; }
        #endregion
    }
}

/*
 * Special-date entry whose Day replaces the real weekday index when its SpecialDate equals the
 * date being priced.
 */
using System;

namespace Pegasus.Griffin.ParkingMeterRates.Dtos
{
    public class DiasEspecialesDto
    {
        public Int64 SpecialDateId { get; set; }
        public Int32 CarParkGroupId { get; set; }
        public DateTime SpecialDate { get; set; }
        public Int32 Day { get; set; }
        public string DayName { get; set; }


    }
}

/*
 * Carries one calendar date together with the identifier of its calendar.
 */
using System;

namespace Pegasus.Griffin.ParkingMeterRates.Dtos
{
    public class CalendarDayDto
    {
        public int CalendarId { get; set; }
        public DateTime CalendarDay { get; set; }
    }
}

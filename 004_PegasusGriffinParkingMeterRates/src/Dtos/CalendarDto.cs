/*
 * Names a calendar by identifier and holds its dates as a collection of CalendarDayDto entries.
 */
using System.Collections.Generic;

namespace Pegasus.Griffin.ParkingMeterRates.Dtos
{
    public class CalendarDto
    {

        public int CalendarId { get; set;  }
        public string Name { get; set; }

        public virtual ICollection<CalendarDayDto> CalendarDays { get; set; }
    }
}

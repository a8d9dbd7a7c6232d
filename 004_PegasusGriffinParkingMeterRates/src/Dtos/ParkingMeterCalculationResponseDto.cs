/*
 * Result of a meter calculation: first payable minute, end of the priced span, charged and elapsed
 * minutes, and the rounded amount.
 */
using System;

namespace Pegasus.Griffin.ParkingMeterRates.Dtos
{
    public class ParkingMeterCalculationResponseDto
    {

        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public int PaidMinutes { get; set; }

        public int TotalMinutes { get; set; }

        public decimal Amount { get; set;}
    }

    
}

/*
 * Models a meter contract as a tree that the rate service reads. The contract holds dated
 * versions, each version holds weekday entries, each weekday holds time slots, and each slot holds
 * priced minute ranges. The service uses only the version that CurrentValidFrom selects and walks
 * down from it to the slot covering a given minute.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pegasus.Griffin.ParkingMeterRates.Dtos
{
    public class ParkingMeterContractDto
    {
        public int ContractId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public DateTime ActivationDate { get; set; }
        public DateTime? DeactivationDate { get; set; }
        public int QuantityForSale { get; set; }
        public int QuantitySold { get; set; }
        public int Duration { get; set; }
        public int ContractTypeId { get; set; }
        public string ContractTypeDescription { get; set; }
        public int CarParkGroupId { get; set; }
        public string CarParkGroupName { get; set;}
        public int GracePeriod { get; set; }
        public bool Deleted { get; set; }
        public string ParkingMeterZone { get; set; }
        public int? ParkingMeterTariffId { get; set; }

        public virtual ICollection<ParkingMeterValidFromDto> ContractsValidFroms { get; set; }
        /// <summary>
        /// Returns the version with the latest ValidFrom not after DateTime.Now, which is the
        /// machine clock and not a calculation's start time. It is re-evaluated on every read, is
        /// null when no version has started yet, and throws when ContractsValidFroms is null.
        /// </summary>
        public ParkingMeterValidFromDto CurrentValidFrom => ContractsValidFroms.Where(p => p.ValidFrom <= DateTime.Now).OrderByDescending(x => x.ValidFrom).FirstOrDefault();
        
    }

    public class ParkingMeterValidFromDto
    {
        public int ContractValidFromId { get; set; }
        public int ContractId { get; set; }
        public DateTime ValidFrom { get; set; }
        public decimal NetAmount { get; set; }
        public decimal Amount { get; set; }
        public int TaxId { get; set; }
        public decimal SupplementNetAmount { get; set; }
        public decimal SupplementAmount { get; set; }
        public int ParkingMeterMaxStayMinutes { get; set; }
        public int ParkingMeterMinStayMinutes { get; set; }
        public int ParkingMeterElapsedMinutes { get; set; }
        public List<ParkingMeterWeekdayDto> ContractWeekdays { get; set; }

    }

    public class ParkingMeterWeekdayDto
    {
        public int ContractWeekdayId { get; set; }
        public int ContractValidFromId { get; set; }
        /// <summary>
        /// Weekday index from 1 for Monday to 7 for Sunday, or a special day's Day value; Day 0 on
        /// the first entry makes that entry apply to every day.
        /// </summary>
        public int Day { get; set; }
        public decimal MaxAmount { get; set; }
        public bool Deleted { get; set; }

        public List<ParkingMeterDaySlotDto> ContractsDaySlots { get; set; }
    }

    public class ParkingMeterDaySlotDto
    {
        public long ContractDaySlotId { get; set; }
        public int ContractWeekdayId { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Both bounds are inclusive, so the next slot starts at TopTime plus one minute, for
        /// example 09:00 to 13:59 and then 14:00.
        /// </summary>
        public TimeSpan BottomTime { get; set; }
        public TimeSpan TopTime { get; set; }
        /// <summary>
        /// True marks a charged slot; false marks a free slot that the service jumps over without
        /// charging.
        /// </summary>
        public bool EVTEREN { get; set; }
        public bool Deleted { get; set; }

        public List<ParkingMeterSlotRangeDto> ContractsSlotRanges { get; set; }

    }

    public class ParkingMeterSlotRangeDto
    {
        public long ContractSlotRangeId { get; set; }
        public long ContractDaySlotId { get; set; }
        /// <summary>
        /// Offsets count charged minutes from the first paid minute of a calculation, across all
        /// charged slots. Amount is billed per minute, and a TopMinutes of -1 makes the range open
        /// ended.
        /// </summary>
        public int BottomMinutes { get; set; }
        public int TopMinutes { get; set; }
        public decimal Amount { get; set; }
        public bool Deleted { get; set; }

    
    }
}

/*
 * Service contract for meter pricing: price a stay by end time or by a number of charged minutes,
 * and find the first payable minute from a given time, each with special dates that can replace
 * weekdays.
 */
using Pegasus.Griffin.ParkingMeterRates.Dtos;
using System;
using System.Collections.Generic;

namespace Pegasus.Griffin.ParkingMeterRates.Services
{
    public interface IParkingMeterRatesServices
    {
        ParkingMeterCalculationResponseDto CalculateWithEndTime(ParkingMeterContractDto contract, DateTime startTime, DateTime endTime, List<DiasEspecialesDto> diasEspeciales);

        ParkingMeterCalculationResponseDto CalculateWithMinutes(ParkingMeterContractDto contract, DateTime startTime, int minutes, List<DiasEspecialesDto> diasEspeciales);

        DateTime NextPayDate(ParkingMeterContractDto contract, DateTime currentTime, List<DiasEspecialesDto> diasEspeciales);
    }
}

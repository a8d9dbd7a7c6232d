/*
 * Prices a meter stay by moving a cursor forward one slot segment per loop pass, starting at the
 * first payable minute. GetSlot finds the slot covering a minute through GetDay, where a special
 * date can replace the calendar weekday. Free slots are jumped to TopTime plus one minute, and
 * charged slots are billed by CalcularImporte against ranges keyed on cumulative charged minutes.
 * Both calculators finish by rounding the total down to a multiple of 0.05 through FRedondeo.
 * Every lookup needs CurrentValidFrom to be set and its slots to cover each minute of the day,
 * because they use First.
 */
using Pegasus.Griffin.ParkingMeterRates.Dtos;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pegasus.Griffin.ParkingMeterRates.Services
{
    /// <summary>
    /// Computes meter charges from the contract version returned by CurrentValidFrom, walking
    /// minute by minute through weekday slots and pricing only the slots marked EVTEREN.
    /// </summary>
    public class ParkingMeterRatesServices: IParkingMeterRatesServices
    {       
        /// <summary>
        /// Bills the span from startTime to endTime. minutos runs from startTime with its seconds
        /// dropped to endTime, rounded to whole minutes; a double rounds halves to even, so 30.5
        /// becomes 30. TotalMinutes counts elapsed minutes and is the loop's only exit test, so
        /// free minutes use up the span while only charged minutes add to Minutes and Importe.
        /// </summary>
        public ParkingMeterCalculationResponseDto CalculateWithEndTime(ParkingMeterContractDto contract, DateTime startTime, DateTime endTime, List< DiasEspecialesDto> diasEspeciales)
        {
            // Obtiene la próxima fecha de pago (minuto a partir del cual se puede cobrar)
            DateTime nextPayTime = NextPayDate(contract, startTime, diasEspeciales);

            // StartTimeAdj en VB
            DateTime ceroMinutosPago = new DateTime(nextPayTime.Year, nextPayTime.Month, nextPayTime.Day, nextPayTime.Hour, nextPayTime.Minute, 0);

            // StartTimeCom en VB
            DateTime startTimeMilisegundosEnCeros = new DateTime(startTime.Year, startTime.Month, startTime.Day, startTime.Hour, startTime.Minute, 0);

            // Minutos calculados para el rango de tiempo
            int minutos = (int)Math.Round((endTime - startTimeMilisegundosEnCeros).TotalMinutes);

            Decimal Importe = new Decimal();
            Int32 Minutes = 0;
            // Starts at the free gap before the first payable minute: a start of 08:45 with a free
            // slot ending 08:59 gives 15. If this already reaches minutos, the loop never runs and
            // the result has a zero amount.
            Int32 TotalMinutes = (int)Math.Round((ceroMinutosPago - startTimeMilisegundosEnCeros).TotalMinutes);
            while (TotalMinutes < minutos)
            {                
                // Toma el tramo equivalente al minuto por el que pasaría el vigilante
                ParkingMeterDaySlotDto SelectedSlot = GetSlot(contract, ceroMinutosPago, diasEspeciales);

                // Timeconverted en VB
                TimeSpan timeSpan = new TimeSpan(ceroMinutosPago.Hour, ceroMinutosPago.Minute, ceroMinutosPago.Second);

                // For a free slot, jump to the minute after TopTime and count the skipped minutes
                // inclusively. A cursor at 14:00 in a slot ending 15:59 adds 119 + 1 = 120 and
                // moves to 16:00. A TopTime of 23:59 carries into 00:00 of the next day.
                if (!SelectedSlot.EVTEREN)
                {
                    ceroMinutosPago = new DateTime(ceroMinutosPago.Year, ceroMinutosPago.Month, ceroMinutosPago.Day, SelectedSlot.TopTime.Hours, SelectedSlot.TopTime.Minutes, SelectedSlot.TopTime.Seconds).AddMinutes(1);
                    TotalMinutes += (int)(SelectedSlot.TopTime - timeSpan).TotalMinutes + 1;
                    // When the span ends inside free time, keep skipping free slots so EndTime
                    // lands on the next payable minute; TotalMinutes then runs past minutos by
                    // those extra minutes.
                    if (TotalMinutes >= minutos)
                    {
                        SelectedSlot = GetSlot(contract, ceroMinutosPago, diasEspeciales);
                        timeSpan = new TimeSpan(ceroMinutosPago.Hour, ceroMinutosPago.Minute, ceroMinutosPago.Second);
                        while (!SelectedSlot.EVTEREN)
                        {
                            ceroMinutosPago = new DateTime(ceroMinutosPago.Year, ceroMinutosPago.Month, ceroMinutosPago.Day, SelectedSlot.TopTime.Hours, SelectedSlot.TopTime.Minutes, SelectedSlot.TopTime.Seconds).AddMinutes(1);
                            TotalMinutes += (int)(SelectedSlot.TopTime - timeSpan).TotalMinutes + 1;
                            SelectedSlot = GetSlot(contract, ceroMinutosPago, diasEspeciales);
                            timeSpan = new TimeSpan(ceroMinutosPago.Hour, ceroMinutosPago.Minute, ceroMinutosPago.Second);                            
                        }

                    }
                } else
                {
                    // Calculamos el importe segun tarifa
                    // Para meternos en el mismo calculo que VB.NET comparamos los segundos y si es el último le sumamos un minuto

                    int tiempotarifa = (int)(SelectedSlot.TopTime - timeSpan).TotalMinutes + 1;                    

                    // tiempotarifa is the number of minutes from the cursor through TopTime
                    // inclusive: 09:00 in a slot ending 13:59 gives 299 + 1 = 300. When fewer
                    // minutes remain in the span, only those are billed, and TotalMinutes lands
                    // exactly on minutos.
                    if (tiempotarifa > (minutos - TotalMinutes))
                    {
                        // Minutes is passed as the start offset so that range prices continue from
                        // the charged minutes billed in earlier slots. With 30 already billed and
                        // 20 remaining, paid minutes 30 to 49 are priced.
                        Importe += CalcularImporte(SelectedSlot, (Minutes + minutos - TotalMinutes), Minutes);

                        ceroMinutosPago = ceroMinutosPago.AddMinutes((minutos - TotalMinutes));
                        Minutes = Minutes + (minutos - TotalMinutes);
                        TotalMinutes += (minutos - TotalMinutes);

                    } else {
                        Importe += CalcularImporte(SelectedSlot, Minutes + tiempotarifa, Minutes);
                        Minutes += tiempotarifa;
                        ceroMinutosPago = ceroMinutosPago.AddMinutes(tiempotarifa);
                        TotalMinutes += tiempotarifa;
                    }                                                      

                }                
            }

            // Devolvemos el resultado

            return new ParkingMeterCalculationResponseDto
            {
                StartTime = nextPayTime,
                EndTime = ceroMinutosPago,
                Amount = FRedondeo(Importe, 5, "B"),
                PaidMinutes = Minutes,
                TotalMinutes = TotalMinutes
            };
        }

        /// <summary>
        /// Bills a fixed number of charged minutes from startTime. The loop stops on Minutes, so
        /// free slots lengthen the stay without using up the target. CMinutes only reports elapsed
        /// minutes, including the initial free gap. With minutes of zero or less, nothing is billed
        /// and EndTime is the first payable minute.
        /// </summary>
        public ParkingMeterCalculationResponseDto CalculateWithMinutes(ParkingMeterContractDto contract, DateTime startTime, int minutes, List<DiasEspecialesDto> diasEspeciales)
        {
            // Obtiene la próxima fecha de pago (minuto a partir del cual se puede cobrar)
            DateTime nextPayTime = NextPayDate(contract, startTime, diasEspeciales);

            // StartTimeAdj en VB
            DateTime ceroMinutosPago = new DateTime(nextPayTime.Year, nextPayTime.Month, nextPayTime.Day, nextPayTime.Hour, nextPayTime.Minute, 0);

            // StartTimeCom en VB
            DateTime startTimeMilisegundosEnCeros = new DateTime(startTime.Year, startTime.Month, startTime.Day, startTime.Hour, startTime.Minute, 0);

            Decimal Importe = new Decimal();
            Int32 Minutes = 0;
            Int32 CMinutes = (int)Math.Round((ceroMinutosPago - startTimeMilisegundosEnCeros).TotalMinutes);
            while (Minutes < minutes)
            {
                ParkingMeterDaySlotDto SelectedSlot = GetSlot(contract, ceroMinutosPago, diasEspeciales);

                // Timeconverted en VB
                TimeSpan timeSpan = new TimeSpan(ceroMinutosPago.Hour, ceroMinutosPago.Minute, ceroMinutosPago.Second);

                // Free slots never end this loop, so with a positive target EndTime always follows
                // a charged minute.
                if (!SelectedSlot.EVTEREN)
                {
                    ceroMinutosPago = new DateTime(ceroMinutosPago.Year, ceroMinutosPago.Month, ceroMinutosPago.Day, SelectedSlot.TopTime.Hours, SelectedSlot.TopTime.Minutes, SelectedSlot.TopTime.Seconds).AddMinutes(1);
                    CMinutes += (int)(SelectedSlot.TopTime - timeSpan).TotalMinutes + 1;
                }
                else
                {
                    // Calculamos el importe segun tarifa
                    // Para meternos en el mismo calculo que VB.NET comparamos los segundos y si es el último le sumamos un minuto

                    int tiempotarifa = (int)(SelectedSlot.TopTime - timeSpan).TotalMinutes + 1;                    

                    // In the last partial slot, bill only the minutes still owed and set Minutes
                    // to the target, which ends the loop. With a target of 120, 100 already billed
                    // and 300 left in the slot, paid minutes 100 to 119 are priced and the cursor
                    // moves 20 minutes.
                    if (tiempotarifa > (minutes - Minutes))
                    {
                        Importe += CalcularImporte(SelectedSlot, (Minutes + minutes - Minutes), Minutes);

                        CMinutes += (minutes - Minutes);
                        ceroMinutosPago = ceroMinutosPago.AddMinutes((minutes - Minutes));
                        Minutes = minutes;

                    }
                    else
                    {
                        Importe = Importe + CalcularImporte(SelectedSlot, Minutes + tiempotarifa, Minutes);
                        Minutes = Minutes + tiempotarifa;

                        ceroMinutosPago = ceroMinutosPago.AddMinutes(tiempotarifa);
                        CMinutes = CMinutes + tiempotarifa;
                    }


                }
            }

            return new ParkingMeterCalculationResponseDto
            {
                StartTime = nextPayTime,
                EndTime = ceroMinutosPago,
                Amount = FRedondeo(Importe, 5, "B"),
                PaidMinutes = Minutes,
                TotalMinutes = CMinutes
            };
        }

        /// <summary>
        /// Drops the seconds from currentTime. If that minute lies in a charged slot it is payable
        /// at once; otherwise the result is the minute after that free slot's TopTime, so 08:45 in
        /// a slot ending 08:59 gives 09:00. Only one slot is checked, so the result can fall in a
        /// further free slot, which the calculators then skip.
        /// </summary>
        public DateTime NextPayDate(ParkingMeterContractDto contract, DateTime currentTime, List<DiasEspecialesDto> diasEspeciales)
        {
            // Reajusta fecha a siguiente m/1 de pago

            // StartTimeAdj en VB
            DateTime ceroMinutosPago = new DateTime(currentTime.Year, currentTime.Month, currentTime.Day, currentTime.Hour, currentTime.Minute, 0);
            ParkingMeterDaySlotDto SelectedSlot = GetSlot(contract, ceroMinutosPago, diasEspeciales);
            if(SelectedSlot.EVTEREN)
            {
                return ceroMinutosPago;
            } else
            {
                return new DateTime(ceroMinutosPago.Year, ceroMinutosPago.Month, ceroMinutosPago.Day, SelectedSlot.TopTime.Hours, SelectedSlot.TopTime.Minutes, 0).AddMinutes(1);
            }
            
        }

        /// <summary>
        /// Picks the weekday entry for the date of start. A first entry with Day 0 serves every
        /// day. Otherwise the index comes from obtenerIndiceDiaDesdeFecha, and when no entry has
        /// that index the entry with Day 7 is used; if that is also missing, First throws.
        /// </summary>
        private ParkingMeterWeekdayDto GetDay(ParkingMeterContractDto contract, DateTime start, List<DiasEspecialesDto> diasEspeciales)
        {
            // Si no vale 0 (tarifa unica durante semana) cogems un día y devolvemos su información                  

            if ( contract.CurrentValidFrom.ContractWeekdays.First().Day != 0)
            {

                DateTime fecha7 = new DateTime(start.Year, start.Month, start.Day, 0, 0, 0);
                int day = obtenerIndiceDiaDesdeFecha(fecha7, diasEspeciales);
               
                if (contract.CurrentValidFrom.ContractWeekdays.Where(x => x.Day == day).FirstOrDefault() == null)
                {
                    day = 7;
                }               
                return contract.CurrentValidFrom.ContractWeekdays.Where(x => x.Day == day).First();
            } else
            {
                return contract.CurrentValidFrom.ContractWeekdays.First();
            }
        }

        /// <summary>
        /// Returns the Day of the first special date whose SpecialDate equals this date at
        /// midnight, matching on date only whatever its CarParkGroupId. Otherwise DayOfWeek is
        /// mapped to 1 for Monday through 7 for Sunday, turning Sunday's 0 into 7.
        /// </summary>
        private int obtenerIndiceDiaDesdeFecha(DateTime dDateC, List<DiasEspecialesDto> diasEspeciales)
        {
            Int32 band = 0;
            DateTime dDateCompare = new DateTime(dDateC.Year, dDateC.Month, dDateC.Day);
            DiasEspecialesDto valorDia = diasEspeciales.Where(x => x.SpecialDate == dDateCompare)
                .FirstOrDefault();

            if (valorDia != null) return valorDia.Day;

            band = (Int32)dDateC.DayOfWeek;
            if (band == 0) band = 7;
            return band;
        }
        /// <summary>
        /// Drops the seconds and returns the first slot whose inclusive BottomTime to TopTime range
        /// contains the minute, so overlapping slots resolve by list order. A minute that no slot
        /// covers makes First throw.
        /// </summary>
        private ParkingMeterDaySlotDto GetSlot(ParkingMeterContractDto contract, DateTime start, List<DiasEspecialesDto> diasEspeciales)
        {
            var day = GetDay(contract, start, diasEspeciales);
            TimeSpan timeSpan = new TimeSpan(start.Hour, start.Minute, 0);
            return day.ContractsDaySlots.Where(x => x.BottomTime <= timeSpan && x.TopTime >= timeSpan).First();
        }

        /// <summary>
        /// Prices the charged minutes from calculated up to minutes, exclusive, against the slot's
        /// ranges in list order, which must rise by TopMinutes. Each range bills its per-minute
        /// Amount below its TopMinutes. Example: a range up to 30 at 0.02 and an open range at
        /// 0.03, billed from 20 to 50, gives 10 × 0.02 + 20 × 0.03 = 0.80.
        /// </summary>
        private decimal CalcularImporte(ParkingMeterDaySlotDto slot, Int32 minutes, Int32 calculated)
        {
            Decimal costs = new Decimal();
            Int32 iRango = 0;
            while (calculated < minutes && iRango < slot.ContractsSlotRanges.Count())
            {
                var range = slot.ContractsSlotRanges[iRango];
                // The open-ended test must come before the skip test below, because -1 is below
                // any calculated offset and the range would otherwise be skipped.
                if (range.TopMinutes == -1)
                {
                    costs += range.Amount * (minutes - calculated);
                    calculated = minutes;
                    break;
                }
                if (range.TopMinutes <= calculated)
                {
                    iRango++;
                    continue;
                }

                Int32 quantity = range.TopMinutes - calculated;
                quantity = quantity > minutes - calculated ? minutes - calculated : quantity;
                costs += range.Amount * quantity;
                calculated += quantity;
                iRango++;
            }

            return costs;
        }

        /// <summary>
        /// The calculators always pass 5 and B, which rounds down to a multiple of 0.05; other
        /// pairs pick another mode or leave Amount as it is. For non-negative amounts, the truncate
        /// and floor split adds back to the same value.
        /// </summary>
        private Decimal FRedondeo(Decimal Amount, Int32 iTipoCent, String strTipoRedondeo)
        {
            Decimal decEntero = Math.Truncate(Amount);
            Decimal decDecimal = Amount - Math.Floor(Amount);
            Amount = decEntero + decDecimal;
            if (strTipoRedondeo == "B" && iTipoCent == 5)
            {
                Amount = GetRoundingValue(Amount, "Nearest5Down");
            }
            if (strTipoRedondeo == "A" && iTipoCent == 5)
            {
                Amount = GetRoundingValue(Amount, "Nearest5Up");
            }
            if (strTipoRedondeo == "S" && iTipoCent == 5)
            {
                Amount = GetRoundingValue(Amount, "Nearest5");
            }

            return Amount;
        }
        /// <summary>
        /// Cuts toward zero by scaling: 2.349 with 2 places gives 234.9, which is truncated to 234
        /// and then becomes 2.34.
        /// </summary>
        private decimal Truncate(decimal amount, int decimalPlaces)
        {
            int multi = (int)Math.Pow(10, decimalPlaces);
            return (Math.Truncate(amount * multi)) / multi;
        }

        // Tipos de redondeo
        private decimal GetRoundingValue(Decimal InputValue, String RoundingType) // Rounding types can be: No, Up, Down, Nearest5, Nearest5Up, Nearest5Down, Nearest10, Nearest10Up, Nearest10Down, Nearest100, Nearest100Up, Nearest100Down
        {
            Decimal OutValue = InputValue;
            switch (RoundingType)
            {
                case "No":
                    OutValue = InputValue;
                    break;
                case "Up":
                    OutValue = Math.Ceiling(InputValue / 1);
                    break;
                case "Down":
                    OutValue = Math.Floor(InputValue / 1);
                    break;
                case "Nearest5":
                    // Rounds to a multiple of 0.05 by rounding the fifth to two places; decimal
                    // Math.Round rounds halves to even.
                    OutValue = Math.Round(InputValue / 5, 2) * 5;
                    break;
                case "Nearest5Up":
                    OutValue = Math.Ceiling(InputValue * 20) / 20;
                    break;
                case "Nearest5Down":
                    // Rounds down to a multiple of 0.05: 1.87 × 20 = 37.4, floor gives 37, and 37
                    // ÷ 20 = 1.85.
                    OutValue = Math.Floor(InputValue * 20) / 20;
                    break;
                case "Nearest10":
                    OutValue = Math.Round(InputValue / 10, 2) * 10;
                    break;
                case "Nearest10Up":
                    OutValue = Math.Ceiling(InputValue / 100) * 10;
                    break;
                case "Nearest10Down":
                    OutValue = Math.Floor(InputValue * 10) / 10;
                    break;
                case "Nearest100":
                    OutValue = Math.Round(InputValue / 100, 0) * 100;
                    break;
                case "Nearest100Up":
                    OutValue = Math.Ceiling(InputValue / 100) * 100;
                    break;
                case "Nearest100Down":
                    OutValue = Math.Floor(InputValue / 100) * 100;
                    break;
                // An unknown rounding type returns the input unchanged.
                default:
                    break;
            }
            return OutValue;
        }


    }

}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Pegasus.Griffin.ParkingMeterRates.Dtos;
using Pegasus.Griffin.ParkingMeterRates.Services;
using Xunit;

namespace Pegasus.Griffin.Tests.Libraries
{
    public class ParkingMeterRatesTests
    {
        private readonly ParkingMeterRatesServices servicio = new ParkingMeterRatesServices();
        private static readonly List<DiasEspecialesDto> SinDiasEspeciales = new List<DiasEspecialesDto>();

        // Monday (Day 1): free, paid 09:00-13:59, free, paid 16:00-19:59, free. Day 7 (fallback for the
        // other days): free until 09:59, paid from 10:00. Tiers are cumulative paid minutes over the stay.
        private static ParkingMeterContractDto Tarifa() => Contrato(
            Version(new DateTime(2020, 1, 1),
                Dia(1,
                    Tramo("00:00", "08:59"),
                    Tramo("09:00", "13:59", (30, 0.02m), (90, 0.03m), (-1, 0.01m)),
                    Tramo("14:00", "15:59"),
                    Tramo("16:00", "19:59", (60, 0.025m), (-1, 0.015m)),
                    Tramo("20:00", "23:59")),
                Dia(7,
                    Tramo("00:00", "09:59"),
                    Tramo("10:00", "23:59", (120, 0.05m), (-1, 0.04m)))));

        [Theory]
        // 31 paid min in the morning slot (30 x 0.02 + 1 x 0.03 = 0.63), the free slot 14:00-15:59 is
        // skipped, then cumulative minutes 32-76 (29 x 0.025 + 16 x 0.015 = 0.965): 1.595 -> 1.55.
        [InlineData("2024-03-04 13:29:40", "2024-03-04 16:45:10", "2024-03-04 16:45", 76, 196, "1.55")]
        // The whole afternoon slot is paid as cumulative minutes 32-271 (0.725 + 211 x 0.015 = 3.89);
        // the stay ends in free time, so EndTime moves past the free evening and the free Day-7 morning.
        [InlineData("2024-03-04 13:29:40", "2024-03-04 21:00:00", "2024-03-05 10:00", 271, 1231, "4.50")]
        public void CalculateWithEndTime_PricesPaidSlotsOnly_TiersRunOn_RoundsDownTo5Cents(string inicio, string fin, string finEsperado, int pagados, int totales, string importe)
        {
            var r = servicio.CalculateWithEndTime(Tarifa(), Fecha(inicio), Fecha(fin), SinDiasEspeciales);

            Assert.Equal(Fecha("2024-03-04 13:29"), r.StartTime);
            Assert.Equal(Fecha(finEsperado), r.EndTime);
            Assert.Equal((pagados, totales), (r.PaidMinutes, r.TotalMinutes));
            Assert.Equal(decimal.Parse(importe, CultureInfo.InvariantCulture), r.Amount);
        }

        [Fact]
        public void CalculateWithMinutes_SpendsPaidMinutesAcrossSlotsAndDays()
        {
            // 0.63 (morning) + 3.89 (whole afternoon, minutes 32-271) + 29 x 0.04 on Tuesday (Day 7, its
            // 120-minute tier already used up) = 5.68 -> 5.65.
            var r = servicio.CalculateWithMinutes(Tarifa(), Fecha("2024-03-04 13:29:40"), 300, SinDiasEspeciales);

            Assert.Equal((Fecha("2024-03-04 13:29"), Fecha("2024-03-05 10:29")), (r.StartTime, r.EndTime));
            Assert.Equal((300, 1260), (r.PaidMinutes, r.TotalMinutes));
            Assert.Equal(5.65m, r.Amount);
        }

        [Fact]
        public void NextPayDate_SkipsTheFreeSlot_SpecialDateOverridesWeekday_DayZeroAppliesEveryDay()
        {
            var festivo = new List<DiasEspecialesDto> { new DiasEspecialesDto { SpecialDate = new DateTime(2024, 3, 4), Day = 7 } };
            // Versions: an old one, the current one and one not valid yet; the current one is used.
            var diaCero = Contrato(
                Version(new DateTime(2015, 1, 1), Dia(0, Tramo("00:00", "05:59"), Tramo("06:00", "23:59", (-1, 0.01m)))),
                Version(new DateTime(2020, 1, 1), Dia(0, Tramo("00:00", "07:59"), Tramo("08:00", "23:59", (-1, 0.01m)))),
                Version(DateTime.Now.AddYears(1), Dia(0, Tramo("00:00", "09:59"), Tramo("10:00", "23:59", (-1, 0.01m)))));

            Assert.Equal(Fecha("2024-03-04 09:30"), servicio.NextPayDate(Tarifa(), Fecha("2024-03-04 09:30:45"), SinDiasEspeciales));
            Assert.Equal(Fecha("2024-03-04 16:00"), servicio.NextPayDate(Tarifa(), Fecha("2024-03-04 14:20:00"), SinDiasEspeciales));
            Assert.Equal(Fecha("2024-03-04 10:00"), servicio.NextPayDate(Tarifa(), Fecha("2024-03-04 09:30:45"), festivo));
            Assert.Equal(Fecha("2024-03-10 08:00"), servicio.NextPayDate(diaCero, Fecha("2024-03-10 06:15:00"), SinDiasEspeciales));
        }

        private static DateTime Fecha(string s) => DateTime.Parse(s, CultureInfo.InvariantCulture);

        private static ParkingMeterContractDto Contrato(params ParkingMeterValidFromDto[] versiones) =>
            new ParkingMeterContractDto { ContractsValidFroms = versiones.ToList() };

        private static ParkingMeterValidFromDto Version(DateTime desde, params ParkingMeterWeekdayDto[] dias) =>
            new ParkingMeterValidFromDto { ValidFrom = desde, ContractWeekdays = dias.ToList() };

        private static ParkingMeterWeekdayDto Dia(int dia, params ParkingMeterDaySlotDto[] tramos) =>
            new ParkingMeterWeekdayDto { Day = dia, ContractsDaySlots = tramos.ToList() };

        // A slot with no tiers is free.
        private static ParkingMeterDaySlotDto Tramo(string desde, string hasta, params (int hasta, decimal importe)[] rangos) =>
            new ParkingMeterDaySlotDto
            {
                BottomTime = TimeSpan.Parse(desde, CultureInfo.InvariantCulture),
                TopTime = TimeSpan.Parse(hasta, CultureInfo.InvariantCulture),
                EVTEREN = rangos.Length > 0,
                ContractsSlotRanges = rangos.Select(x => new ParkingMeterSlotRangeDto { TopMinutes = x.hasta, Amount = x.importe }).ToList()
            };
    }
}

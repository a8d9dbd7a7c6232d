using Pegasus.Griffin.ParkingMeterRates.Dtos;
using Pegasus.Griffin.ParkingMeterRates.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pegasus.Griffin
{
    /// <summary>
    /// Calcula hora de fin e importe de un parquímetro con ParkingMeterRatesServices, a partir de
    /// la zona (TipoContrato) y los días especiales recibidos del servidor
    /// </summary>
    public class CalculoTarifaParquimetros
    {
        private readonly ParkingMeterRatesServices Servicio = new ParkingMeterRatesServices();
        private readonly ParkingMeterContractDto Contrato;
        private readonly List<DiasEspecialesDto> DiasEspeciales;

        public CalculoTarifaParquimetros(TipoContrato tipoContrato, List<DiasEspeciales> diasEspeciales)
        {
            // La calculadora solo lee la fecha de validez, los tramos por día y, de los días
            // especiales, la fecha y el día de la semana que toma
            Contrato = new ParkingMeterContractDto
            {
                ContractsValidFroms = new List<ParkingMeterValidFromDto>
                {
                    new ParkingMeterValidFromDto
                    {
                        ValidFrom = tipoContrato.ValidezContratos.FechaDesde,
                        ContractWeekdays = tipoContrato.ValidezContratos.DiasSemana
                    }
                }
            };
            // Without special days (the request failed) every date keeps its own weekday.
            DiasEspeciales = (diasEspeciales ?? new List<DiasEspeciales>()).Select(x => new DiasEspecialesDto
            {
                SpecialDate = x.SpecialDate,
                Day = x.Day
            }).ToList();
        }

        /// <summary>
        /// Minutos de pago contados desde ahora
        /// </summary>
        public RespuestaCalculo CalcularPorMinutos(int minutos)
        {
            return CalcularPorMinutos(minutos, DateTime.Now);
        }

        public RespuestaCalculo CalcularPorMinutos(int minutos, DateTime inicio)
        {
            return Respuesta(Servicio.CalculateWithMinutes(Contrato, inicio, minutos, DiasEspeciales));
        }

        /// <summary>
        /// Estancia desde ahora hasta la fecha de fin
        /// </summary>
        public RespuestaCalculo CalcularPorFecha(DateTime fin)
        {
            return CalcularPorFecha(fin, DateTime.Now);
        }

        /// <summary>
        /// Estancia desde inicio (ahora si es null) hasta la fecha de fin
        /// </summary>
        public RespuestaCalculo CalcularPorFecha(DateTime fin, DateTime? inicio)
        {
            return Respuesta(Servicio.CalculateWithEndTime(Contrato, inicio ?? DateTime.Now, fin, DiasEspeciales));
        }

        /// <summary>
        /// Primer minuto cobrable a partir de la fecha
        /// </summary>
        public DateTime ObtenerFechaCobrable(DateTime fecha)
        {
            return Servicio.NextPayDate(Contrato, fecha, DiasEspeciales);
        }

        private static RespuestaCalculo Respuesta(ParkingMeterCalculationResponseDto calculo)
        {
            return new RespuestaCalculo { HoraFin = calculo.EndTime, Importe = calculo.Amount };
        }
    }
}

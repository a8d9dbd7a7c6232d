using Newtonsoft.Json;
using Pegasus.Griffin.ParkingMeterRates.Dtos;
using System;
using System.Collections.Generic;

namespace Pegasus.Griffin
{
    /// <summary>
    /// Precios y tramos de un tipo de contrato desde una fecha
    /// </summary>
    public class ValidezContrato
    {
        [JsonProperty(PropertyName = "ValidFrom")]
        public DateTime FechaDesde { set; get; }

        [JsonProperty(PropertyName = "Amount")]
        public decimal Precio { set; get; }

        [JsonProperty(PropertyName = "SupplementAmount")]
        public decimal PrecioSuplemento { set; get; }

        /// <summary>
        /// Minutos mínimo y máximo de una estancia en zona azul, y minutos entre estancias
        /// </summary>
        [JsonProperty(PropertyName = "ParkingMeterMinStayMinutes")]
        public int MinimoTiempoAzul { set; get; }
        [JsonProperty(PropertyName = "ParkingMeterMaxStayMinutes")]
        public int MaximoTiempoAzul { set; get; }
        [JsonProperty(PropertyName = "ParkingMeterElapsedMinutes")]
        public int EntreEstanciasTiempoAzul { set; get; }

        /// <summary>
        /// Tramos por día de la semana, para la calculadora de parquímetros
        /// </summary>
        [JsonProperty(PropertyName = "ContractWeekdays")]
        public List<ParkingMeterWeekdayDto> DiasSemana { set; get; }
    }
}

using Pegasus.Griffin.Recursos;
using Newtonsoft.Json;
using System;
using Xamarin.Forms;

namespace Pegasus.Griffin
{
    /// <summary>
    /// Multa emitida por el uso de un parquímetro
    /// </summary>
    public class Multa
    {
        /// <summary>
        /// Identificador de la multa
        /// </summary>
        [JsonProperty(PropertyName = "FineId")]
        public int IdMulta { set; get; }

        /// <summary>
        /// Identificador del estado
        /// </summary>
        [JsonProperty(PropertyName = "FineStateId")]
        public int IdEstado { set; get; }

        /// <summary>
        /// Nombre del estado de la multa
        /// </summary>
        [JsonProperty(PropertyName = "FineStateName")]
        public string NombreEstado { set; get; }

        /// <summary>
        /// Identificador del parquimetro que realizó la multa
        /// </summary>
        [JsonProperty(PropertyName = "ParkingMeterId")]
        public int IdParquimetro { set; get; }

        /// <summary>
        /// Nombre del parquimetro que realizó la multa
        /// </summary>
        [JsonProperty(PropertyName = "ParkingMeterName")]
        public string NombreParquimetro { set; get; }

        /// <summary>
        /// Matrícula que tenía asociada el parquímetro
        /// </summary>
        [JsonProperty(PropertyName = "ClientsPlateNumber")]
        public string Matricula { set; get; }

        /// <summary>
        /// Fecha en la que se emitió la multa en UTC
        /// </summary>
        [JsonProperty(PropertyName = "IssueDateUTC")]
        public DateTime EmitidaUTC { set; get; }

        /// <summary>
        /// Fecha en la que se emitió la multa en la zona horaria del usuario
        /// </summary>
        public DateTime EmitidaLocal => EmitidaUTC.ToLocalTime();

        /// <summary>
        /// Fecha en la que se emitió la multa en string con el formato establecido
        /// </summary>
        public string EmitidaLocalFormato => ModGlobal.IdiomaActual.FormatearFecha(EmitidaLocal, DateTimeFormatOptions.Full);

        /// <summary>
        /// Minutos que tiene el cliente para anular la multa desde su emisión
        /// </summary>
        [JsonProperty(PropertyName = "CancellationMinutes")]
        public int MinutosCancelacion { set; get; }

        /// <summary>
        /// Importe de la multa
        /// </summary>
        [JsonProperty(PropertyName = "CancellationAmount")]
        public decimal Importe { set; get; }

        /// <summary>
        /// Importe formateado con el criterio del País
        /// </summary>
        public string ImporteFormato => ModGlobal.PaisActual.FormatearImporte(Importe);

        /// <summary>
        /// Fecha en la que se canceló la multa
        /// </summary>
        [JsonProperty(PropertyName = "CancellationDate")]
        public DateTime? FechaCancelacion { set; get; }

        /// <summary>
        /// Fecha máxima sin formatear en la zona horaria del usuario de cancelacion Emitida + Minutos de cancelacion 
        /// </summary>
        public DateTime FechaMaximaAnulacion => EmitidaLocal.AddMinutes(MinutosCancelacion);

        /// <summary>
        /// Fecha con el formato accordado en el país
        /// </summary>
        public string FechaCancelacionFormato => Cancelable ? ModGlobal.IdiomaActual.FormatearFecha(FechaMaximaAnulacion, DateTimeFormatOptions.Full) : (IdEstado == 2 && FechaCancelacion != null) ? ModGlobal.IdiomaActual.FormatearFecha(FechaCancelacion.Value, DateTimeFormatOptions.Full) : "";

        /// <summary>
        /// State 0 uses the form text colour, 1 orange, 2 green and any other value red.
        /// </summary>
        public Color StateColor => IdEstado == 0 ? (Color)Application.Current.Resources["FormTexto1"] : (IdEstado == 1 ? (Color)Application.Current.Resources["MenuNaranja"] : (IdEstado == 2 ? (Color)Application.Current.Resources["MenuVerde"] : (Color)Application.Current.Resources["MenuRojo"]));

        /// <summary>
        /// Greyed out unless the fine is in state 2 or can still be cancelled.
        /// </summary>
        public Color DisabledColor => (IdEstado != 2 && !Cancelable) ? (Color)Application.Current.Resources["MenuGrisClaro"] : (Color)Application.Current.Resources["FormLista"];

        /// <summary>
        /// Only state 3 is marked in red, together with bold text in AtributosCancelacion.
        /// </summary>
        public Color CancelColor => IdEstado == 3 ? (Color)Application.Current.Resources["MenuRojo"] : (Color)Application.Current.Resources["FormTexto1"];

        /// <summary>
        /// Only state 1 can be cancelled, and only until issue time plus MinutosCancelacion, e.g.
        /// issued 10:00 local with 30 minutes gives 10:30.
        /// </summary>
        public bool Cancelable => IdEstado == 1 && FechaMaximaAnulacion > DateTime.Now;

        /// <summary>
        /// Bold follows the same state 3 rule as CancelColor.
        /// </summary>
        public FontAttributes AtributosCancelacion => IdEstado == 3 ? FontAttributes.Bold : FontAttributes.None;
        
        /// <summary>
        /// The label matches FechaCancelacionFormato: deadline while cancellable, cancellation date
        /// for state 2 with a date, a fixed text for state 3, otherwise empty.
        /// </summary>
        public string FechaAnulacion => Cancelable ? Language.Multas_CancelacionMaxima : (IdEstado == 2 && FechaCancelacion != null) ? Language.Multas_FechaCancelada : IdEstado == 3 ? Language.Multas_NoCancelable : "";
    }
}

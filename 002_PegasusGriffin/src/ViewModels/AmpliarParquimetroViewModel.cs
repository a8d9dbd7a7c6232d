/*
 * Handles extending an active parking-meter stay: the user picks a new end time and sees the price
 * for it before the extension request is sent. InicializarDatos must run first. It checks the
 * server clock, builds Request, loads special days and the zone's contract, then moves the
 * selection to the earliest allowed end and prices it. FechaMinima and FechaMaxima are recomputed
 * from the contract and the original exit time on every read, and the selection setters keep the
 * chosen end inside that window. CalcularImporte, ActualizarFechaSeleccionada and DiaCambiado
 * price a time and snap the selection to the calculator's end. AmpliarParquimetro validates the
 * request and sends it.
 */
using Pegasus.Griffin.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Pegasus.Griffin.Models.ResponseModels;
using Pegasus.Griffin.Recursos;
using Pegasus.Griffin.Views;
using Pegasus.Griffin.ParkingMeterRates.Dtos;
using Pegasus.Griffin.ParkingMeterRates;

namespace Pegasus.Griffin.ViewModels
{
    public class AmpliarParquimetroViewModel : BaseViewModel
    {
        public TransitoParquimetro TransitoInicial { get; set; }
        /// <summary>
        /// Built in InicializarDatos; the FechaSeleccionada setter writes Request.FechaFin, so that
        /// setter needs Request to exist whenever it accepts or clamps a value.
        /// </summary>
        public AmpliarParquimetroRequest Request;
        public List<DiasEspeciales> DiasEspeciales;
        public TipoContrato ContratoActual;

        /// <summary>
        /// Fallbacks returned only while ContratoActual is null; both are taken from the clock when
        /// the instance is constructed.
        /// </summary>
        private DateTime _fechaMaxima = DateTime.Now.AddHours(2);
        private DateTime _fechaMinima = DateTime.Now;
        private DateTime _fechaSeleccionada;
        private TimeSpan _horaSeleccionada;
        private decimal importe;

        public string Matricula { get { return TransitoInicial.Matricula; } }
        public string Parquimetro { get { return TransitoInicial.Aparcamiento; } }
        public string Zona { get { return ContratoActual.Nombre; } }
        public string Descripcion { get { return ContratoActual.Descripcion; } }
        /// <summary>
        /// The new stay starts where the current one ends, so this formats FechaSalida, the same
        /// value as FechaFinOriginal; FechaSalida must have a value or Nullable.Value throws.
        /// </summary>
        public string FechaInicio { get { return ModGlobal.IdiomaActual.FormatearFecha(TransitoInicial.FechaSalida.Value, DateTimeFormatOptions.FullWithoutSeconds); } }
        public string FechaInicioOriginal { get { return ModGlobal.IdiomaActual.FormatearFecha(TransitoInicial.FechaEntrada, DateTimeFormatOptions.FullWithoutSeconds); } }
        public string FechaFinOriginal { get { return ModGlobal.IdiomaActual.FormatearFecha(TransitoInicial.FechaSalida.Value, DateTimeFormatOptions.FullWithoutSeconds); } }
        public string ImporteOriginal { get { return TransitoInicial.PrecioFormato; } }

        public DateTime FechaMaxima
        {
            get
            {
                if (ContratoActual != null)
                {
                    // A new calculator is built on every read, and the selection setters read
                    // these bounds several times per assignment.
                    var calculadora = new CalculoTarifaParquimetros(ContratoActual, DiasEspeciales);

                    // The latest end is the original exit time extended by the contract's maximum
                    // minutes, as computed by the calculator.
                    _fechaMaxima = calculadora.CalcularPorMinutos(ContratoActual.ValidezContratos.MaximoTiempoAzul, TransitoInicial.FechaSalida.Value).HoraFin;
                }
                return _fechaMaxima;
            }
            set { _fechaMaxima = value; }
        }
        public DateTime FechaMinima
        {
            get
            {
                if (ContratoActual != null)
                {
                    var calculadora = new CalculoTarifaParquimetros(ContratoActual, DiasEspeciales);

                    // The earliest end is the original exit time extended by the contract's
                    // minimum minutes.
                    _fechaMinima = calculadora.CalcularPorMinutos(ContratoActual.ValidezContratos.MinimoTiempoAzul, TransitoInicial.FechaSalida.Value).HoraFin;
                }
                return _fechaMinima;
            }
            set { _fechaMinima = value; }
        }

        public DateTime FechaSeleccionada
        {
            get { return _fechaSeleccionada; }
            set
            {
                // Seconds are dropped before comparing, so 14:37:45 is treated as 14:37:00.
                var fechaSelccionada = new DateTime(value.Year, value.Month, value.Day, value.Hour, value.Minute, 0);
                // In-range values are kept and copied to Request.FechaFin. Out-of-range values are
                // clamped only when the contract type id is 3; otherwise the previous selection
                // stays, but both change notifications are still raised.
                if (fechaSelccionada >= FechaMinima && fechaSelccionada <= FechaMaxima)
                {
                    _fechaSeleccionada = fechaSelccionada;
                    Request.FechaFin = fechaSelccionada;
                }
                else if (fechaSelccionada < FechaMinima && ContratoActual != null && ContratoActual.TipoContratoId == 3)
                {
                    _fechaSeleccionada = FechaMinima;
                    Request.FechaFin = FechaMinima;
                }
                else if (fechaSelccionada > FechaMaxima && ContratoActual != null && ContratoActual.TipoContratoId == 3)
                {
                    _fechaSeleccionada = FechaMaxima;
                    Request.FechaFin = FechaMaxima;
                }
                OnPropertyChanged("FechaSeleccionada");
                // EndDateFormat is derived from FechaSeleccionada, so it is refreshed here too.
                OnPropertyChanged("EndDateFormat");
            }
        }

        public TimeSpan HoraSeleccionada
        {
            get { return _horaSeleccionada; }
            set
            {
                // Combines the current selected day with the new hour and minute. Unlike
                // FechaSeleccionada, this setter updates neither Request nor the selected date.
                var fechaSelccionada = new DateTime(FechaSeleccionada.Year, FechaSeleccionada.Month, FechaSeleccionada.Day, value.Hours, value.Minutes, 0);
                // A value equal to the current hour matches no branch, so nothing changes, but the
                // notification still fires.
                if (_horaSeleccionada != value && fechaSelccionada >= FechaMinima && fechaSelccionada <= FechaMaxima)
                {
                    _horaSeleccionada = value;
                }
                else if (fechaSelccionada < FechaMinima && ContratoActual != null && ContratoActual.TipoContratoId == 3)
                {
                    _horaSeleccionada = FechaMinima.TimeOfDay;
                }
                else if (fechaSelccionada > FechaMaxima && ContratoActual != null && ContratoActual.TipoContratoId == 3)
                {
                    _horaSeleccionada = FechaMaxima.TimeOfDay;
                }
                OnPropertyChanged("HoraSeleccionada");
            }
        }

        public decimal Importe
        {
            get { return importe; }
            set
            {
                importe = value;
                OnPropertyChanged("Importe");
                // ImporteFormat is derived from the importe field, so both bindings are refreshed.
                OnPropertyChanged("ImporteFormat");
            }
        }

        public string EndDateFormat { get { return ModGlobal.IdiomaActual.FormatearFecha(FechaSeleccionada, DateTimeFormatOptions.FullWithoutSeconds); } }
        public string ImporteFormat { get { return ModGlobal.PaisActual.FormatearImporte(importe); } }

        public AmpliarParquimetroViewModel(TransitoParquimetro inicial)
        {
            TransitoInicial = inicial;
        }

        public async override Task<ViewModelMessage> InicializarDatos()
        {
            var horaServidor = await ApiServices.ObtenerHoraUTCServidor();
            var ahoraUtc = DateTime.UtcNow;
            // Rejects when the server's UTC time differs from the device's by more than ten
            // minutes; for example, server 10:15 against device 10:00 fails, and exactly ten
            // minutes passes.
            if ((horaServidor.Data < ahoraUtc.AddMinutes(-10) || horaServidor.Data > ahoraUtc.AddMinutes(10)))
            {
                return ViewModelMessage.ErrorMessage(Language.ERROR_HoraInvalida, ResponseResults.UNEXPECTED_ERROR);
            }
            Request = new AmpliarParquimetroRequest()
            {
                Azul = true,
                IdParquimetro = TransitoInicial.AparcamientoId,
                IdContrato = TransitoInicial.ContratoId,
                MatriculaId = TransitoInicial.MatriculaId,
                UltimoTransitoId = TransitoInicial.Id
            };
            var response = await ApiServices.ObtenerDiasEspeciales(TransitoInicial.AparcamientoId);
            if (response.Success)
            {
                DiasEspeciales = response.Data;
                // The fields are set directly, skipping range checks and notifications, so the
                // selection starts at the current exit time before the bounds are known.
                _fechaSeleccionada = TransitoInicial.FechaSalida.Value;
                _horaSeleccionada = TransitoInicial.FechaSalida.Value.TimeOfDay;
                var contratos = await ApiServices.ObtenerZonasFisicas(TransitoInicial.AparcamientoId);
                if (contratos.Success)
                {
                    // Picks the first zone whose TipoId matches the stay's contract; if none
                    // matches, ContratoActual stays null and the bounds fall back to their stored
                    // values.
                    ContratoActual = contratos.Data.Where(x => x.TipoId == TransitoInicial.ContratoId).FirstOrDefault();

                    // The minimum is read once so that the date, the hour and the later pricing
                    // all use the same instant.
                    var fechaMinima = FechaMinima;
                    FechaSeleccionada = fechaMinima;
                    HoraSeleccionada = fechaMinima.TimeOfDay;
                    ActualizarFechaSeleccionada();
                }
                // Returns the zones response whether or not it succeeded; a failed special-days
                // call returns its own response instead.
                return new ViewModelMessage(contratos);
            }
            return new ViewModelMessage(response);
        }

        public void CalcularImporte(DateTime tiempo, bool diaCambiado = false)
        {
            var calculadora = new CalculoTarifaParquimetros(ContratoActual, DiasEspeciales);
            // Prices the period from the original exit time to the requested time.
            var calculoPorFecha = calculadora.CalcularPorFecha(tiempo, TransitoInicial.FechaSalida);
            Importe = calculoPorFecha.Importe;
            // The selection is snapped to the calculator's end only when the priced time differs
            // from it or the day was changed; the setters then recheck the result against the
            // bounds.
            if (tiempo != FechaSeleccionada || diaCambiado)
            {
                FechaSeleccionada = calculoPorFecha.HoraFin;
                HoraSeleccionada = calculoPorFecha.HoraFin.TimeOfDay;
            }
        }

        public async Task<ViewModelMessage> AmpliarParquimetro()
        {
            if (Request.IsValid())
            {
                // The extension is refused once its earliest allowed end is no longer after the
                // local current time.
                if (FechaMinima > DateTime.Now)
                {
                    return new ViewModelMessage(await ApiServices.AmpliarParquimetro(Request));
                }
                else
                {
                    return ViewModelMessage.ErrorMessage(Language.ERROR_AmpliacionExpirada, ResponseResults.SERVER_ERROR);
                }
            }
            else
            {
                // A bad end date gets its own message; any other invalid field gets the generic
                // one.
                if (!Request.FechaFinValida())
                {
                    return ViewModelMessage.ErrorMessage(Language.ERROR_FechaInferior, ResponseResults.SERVER_ERROR);
                }
                return ViewModelMessage.ErrorMessage(Language.ERROR_Campos, ResponseResults.SERVER_ERROR);
            }
        }

        /// <summary>
        /// Splits minutes into hours and remainder: 135 gives "2h15min", 60 gives "1h", and 0 or
        /// any negative input gives "0min".
        /// </summary>
        public string FormatTime(int totalMinutes)
        {
            var horas = 0;
            var minutos = 0;
            while (totalMinutes >= 60)
            {
                horas++;
                totalMinutes -= 60;
            }
            minutos = totalMinutes;
            string DisplayString = string.Empty;
            if (horas > 0)
            {
                DisplayString = string.Format("{0}h", horas);
            }
            if (minutos > 0)
            {
                DisplayString += string.Format("{0}min", minutos);
            }
            if (horas == 0 && minutos <= 0)
            {
                DisplayString = "0min";
            }
            return DisplayString;
        }

        public void ActualizarFechaSeleccionada()
        {
            // Prices at the later of the current selection and the minimum, so a selection before
            // the allowed window is never charged.
            if (FechaSeleccionada < FechaMinima)
            {
                CalcularImporte(FechaMinima);
            }
            else
            {
                CalcularImporte(FechaSeleccionada);
            }
        }

        public void DiaCambiado(DateTime fecha)
        {
            var calculadora = new CalculoTarifaParquimetros(ContratoActual, DiasEspeciales);
            // Asks the calculator for the chargeable time on the chosen date. The later of that
            // time and the minimum is then priced with diaCambiado set to true, so the selection
            // is snapped even when the time matches it.
            var tiempoCobrable = calculadora.ObtenerFechaCobrable(fecha);
            var fechaACalcular = tiempoCobrable > FechaMinima ? tiempoCobrable : FechaMinima;
            CalcularImporte(fechaACalcular, true);
        }
    }
}

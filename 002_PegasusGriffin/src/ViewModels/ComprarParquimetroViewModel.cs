/*
 * Drives the purchase of street parking time at a pay station. InicializarDatos first checks that
 * the server clock is within ten minutes of the device clock, then loads pay stations and plates
 * and prepares an empty zone list. ObtenerZonasFisicas loads the special days and the zones for
 * the chosen pay station, and ZonaSeleccionada sets ContratoActual and the starting values for its
 * contract type. Every end time and price goes through CalculoTarifaParquimetros, built from
 * ContratoActual and the special days. The accepted end time is written into the shared Request
 * that ComprarParquimetro sends, and only type 3, the type that sets ZonaAzul, lets the user pick
 * an end time clamped between FechaMinima and FechaMaxima.
 */
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Models.RequestModels;
using Pegasus.Griffin.Models.ResponseModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Pegasus.Griffin.Recursos;

namespace Pegasus.Griffin.ViewModels
{
    public class ComprarParquimetroViewModel : BaseViewModel
    {
        public ObservableCollection<AparcamientoSimplificado> Parquimetros;
        public ObservableCollection<Matricula> Matriculas;
        public ObservableCollection<TipoContrato> ZonasFisicas;
        public ComprarParquimetroRequest Request;
        /// <summary>
        /// Special days for the current pay station, passed to every tariff calculation; null until
        /// ObtenerZonasFisicas succeeds.
        /// </summary>
        List<DiasEspeciales> DiasEspeciales;
        public TipoContrato ContratoActual;

        private DateTime _fechaMaxima = DateTime.Now.AddHours(2);
        public DateTime FechaMaxima
        {
            get
            {
                // Whenever a contract is set, each read builds a new calculator and overwrites the
                // stored value. Type 3 uses the longest blue zone time from ValidezContratos, and
                // other types use the contract's Duracion in minutes. A value given to the setter
                // is only returned while ContratoActual is null.
                if (ContratoActual != null)
                {
                    CalculoTarifaParquimetros calculadora = new CalculoTarifaParquimetros(ContratoActual, DiasEspeciales);
                    if (ContratoActual.TipoContratoId == 3)
                    {
                        _fechaMaxima = calculadora.CalcularPorMinutos(ContratoActual.ValidezContratos.MaximoTiempoAzul).HoraFin;
                    }
                    else
                    {
                        _fechaMaxima = calculadora.CalcularPorMinutos(ContratoActual.Duracion).HoraFin;
                    }
                }
                return _fechaMaxima;
            }
            set
            {
                _fechaMaxima = value;
            }
        }

        private DateTime _fechaMinima = DateTime.Now;
        public DateTime FechaMinima
        {
            get
            {
                // Only type 3 derives its minimum from MinimoTiempoAzul. Other types keep the
                // stored value, set to the current time at construction or by ZonaSeleccionada.
                if (ContratoActual != null && ContratoActual.TipoContratoId == 3)
                {
                    CalculoTarifaParquimetros calculadora = new CalculoTarifaParquimetros(ContratoActual, DiasEspeciales);
                    _fechaMinima = calculadora.CalcularPorMinutos(ContratoActual.ValidezContratos.MinimoTiempoAzul).HoraFin;
                }
                return _fechaMinima;
            }
            set
            {
                _fechaMinima = value;
            }
        }

        private DateTime _fechaSeleccionada;
        private TimeSpan _horaSeleccionada;
        public DateTime FechaSeleccionada
        {
            get
            {
                return _fechaSeleccionada;
            }

            set
            {
                // Seconds are dropped. A time in range is stored and copied to Request.FechaFin.
                // For type 3, a time out of range is clamped to the nearest bound: with a minimum
                // of 10:15, a value of 10:05 becomes 10:15. For other types an out-of-range value
                // is ignored and the previous one is kept.
                var fechaNueva = new DateTime(value.Year, value.Month, value.Day, value.Hour, value.Minute, 0);
                if (fechaNueva >= FechaMinima && fechaNueva <= FechaMaxima)
                {
                    _fechaSeleccionada = fechaNueva;
                    Request.FechaFin = fechaNueva;
                }
                else
                {
                    if (fechaNueva < FechaMinima && ContratoActual != null && ContratoActual.TipoContratoId == 3)
                    {
                        _fechaSeleccionada = FechaMinima;
                        Request.FechaFin = FechaMinima;
                    }
                    else
                    {
                        if (fechaNueva > FechaMaxima && ContratoActual != null && ContratoActual.TipoContratoId == 3)
                        {
                            _fechaSeleccionada = FechaMaxima;
                            Request.FechaFin = FechaMaxima;
                        }
                    }
                }
                // Only zone 3 shows the date picker; a hidden one would cut the end of zones 4 and
                // 5 to midnight and write that back.
                if (ContratoActual == null || ContratoActual.TipoContratoId == 3)
                {
                    OnPropertyChanged("FechaSeleccionada");
                }
                // EndDateFormat is always refreshed, even when the picker itself is not notified.
                OnPropertyChanged("EndDateFormat");
            }
        }

        public TimeSpan HoraSeleccionada
        {
            get
            {
                return _horaSeleccionada;
            }

            set
            {
                // The new time is joined to the date of FechaSeleccionada so it can be checked
                // against the range. A changed time in range is kept, and for type 3 one out of
                // range is clamped to the time of day of the nearest bound. Only this property
                // changes, not FechaSeleccionada or Request.FechaFin.
                var fechaNueva = new DateTime(FechaSeleccionada.Year, FechaSeleccionada.Month, FechaSeleccionada.Day, value.Hours, value.Minutes, 0);
                if (_horaSeleccionada != value && fechaNueva >= FechaMinima && fechaNueva <= FechaMaxima)
                {
                    _horaSeleccionada = value;
                }
                else
                {
                    if (fechaNueva < FechaMinima && ContratoActual != null && ContratoActual.TipoContratoId == 3)
                    {
                        _horaSeleccionada = FechaMinima.TimeOfDay;
                    }
                    else
                    {
                        if (fechaNueva > FechaMaxima && ContratoActual != null && ContratoActual.TipoContratoId == 3)
                        {
                            _horaSeleccionada = FechaMaxima.TimeOfDay;
                        }
                    }
                }
                OnPropertyChanged("HoraSeleccionada");
            }
        }

        private decimal importe;
        public decimal Importe
        {
            get
            {
                return importe;
            }
            set
            {
                importe = value;
                OnPropertyChanged("Importe");
                // ImporteFormat is raised too, because it is formatted from the same field.
                OnPropertyChanged("ImporteFormat");
            }
        }

        private string _descripcion;
        public string Descripcion
        {
            get
            {
                return _descripcion;
            }
            set
            {
                _descripcion = value;
                OnPropertyChanged("Descripcion");
            }
        }

        public string EndDateFormat
        {
            get
            {
                return ModGlobal.IdiomaActual.FormatearFecha(FechaSeleccionada, DateTimeFormatOptions.FullWithoutSeconds);
            }

        }

        public string ImporteFormat
        {
            get
            {
                return ModGlobal.PaisActual.FormatearImporte(importe);
            }
        }

        public string MaxTiempo
        {
            get
            {
                // Fills the localized error text with the current minimum and maximum end times,
                // so it follows any recalculation of those bounds.
                return String.Format(Language.ERROR_TiempoParquimetroIncorrecto, fechaMinimaFormato, fechaMaximaFormato);
            }
        }

        private string fechaMinimaFormato
        {
            get
            {
                return ModGlobal.IdiomaActual.FormatearFecha(FechaMinima, DateTimeFormatOptions.FullWithoutSeconds);
            }
        }

        private string fechaMaximaFormato
        {
            get
            {
                return ModGlobal.IdiomaActual.FormatearFecha(FechaMaxima, DateTimeFormatOptions.FullWithoutSeconds);
            }
        }

        
        private bool _zonaAzul = false;
        public bool ZonaAzul
        {
            get
            {
                return _zonaAzul;
            }
            set
            {
                _zonaAzul = value;
                OnPropertyChanged("ZonaAzul");
            }
        }



        private bool _zonaEscogida = false;
        public bool ZonaEscogida
        {
            get
            {
                return _zonaEscogida;
            }
            set
            {
                _zonaEscogida = value;
                OnPropertyChanged("ZonaEscogida");
            }
        }

        public override async Task<ViewModelMessage> InicializarDatos()
        {
            ApiResponse<DateTime> timeResponse = await ApiServices.ObtenerHoraUTCServidor();
            // The device's UTC time is read after the server answers. With the device at 12:00
            // UTC, a server time of 11:55 passes and 12:11 fails with the invalid time error,
            // before anything else is loaded.
            DateTime timeUtc = DateTime.UtcNow;

            if (!timeResponse.Success)
            {
                return new ViewModelMessage(timeResponse);
            } 

            if (timeResponse.Data < timeUtc.AddMinutes(-10) || timeResponse.Data > timeUtc.AddMinutes(10))
            {
                return ViewModelMessage.ErrorMessage(Language.ERROR_HoraInvalida, ResponseResults.UNEXPECTED_ERROR);
            }

            // Request is created here and the zone and purchase methods write into it, so they
            // need this method to have passed the clock check.
            Request = new ComprarParquimetroRequest();

                ApiResponse<List<AparcamientoSimplificado>> parquimetros = await ApiServices.ObtenerParquimetrosSimplificado();
                if (parquimetros.Success)
                {
                    Parquimetros = new ObservableCollection<AparcamientoSimplificado>(parquimetros.Data);
                    ApiResponse<List<Matricula>> matriculaResponse = await ApiServices.ObtenerMatriculas();
                    if (matriculaResponse.Success)
                    {
                        Matriculas = new ObservableCollection<Matricula>(matriculaResponse.Data);
                        // The zone list, selected date and selected time are set up only when the
                        // plates load, yet the plate response is returned either way.
                        // ObtenerZonasFisicas clears ZonasFisicas, so it needs this path to have
                        // run.
                        ZonasFisicas = new ObservableCollection<TipoContrato>();
                        _fechaSeleccionada = DateTime.Now;
                        _horaSeleccionada = DateTime.Now.TimeOfDay;
                    }
                    return new ViewModelMessage(matriculaResponse);
                }
                else
                {
                    return new ViewModelMessage(parquimetros);
                }
                
        }

       
        public async Task<ViewModelMessage> ObtenerZonasFisicas(int parquimetroId)
        {
            // Any earlier zone choice is dropped before loading. Special days are stored and the
            // pay station is written into Request before zones are requested. Both therefore stay
            // updated even when the zones call fails and the old zone list remains.
            ZonaEscogida = false;
            ApiResponse<List<DiasEspeciales>> diasEspecialesResponse = await ApiServices.ObtenerDiasEspeciales(parquimetroId);

            if (diasEspecialesResponse.Success)
            {
                DiasEspeciales = diasEspecialesResponse.Data;

                Request.IdParquimetro = parquimetroId;

                ApiResponse<List<TipoContrato>> zonasFisicasResponse = await ApiServices.ObtenerZonasFisicas(parquimetroId);
                if (zonasFisicasResponse.Success)
                {
                    // The list is refilled in place, so views bound to this same collection see
                    // the new zones.
                    ZonasFisicas.Clear();
                    foreach (var zonaFisica in zonasFisicasResponse.Data)
                    {

                        ZonasFisicas.Add(zonaFisica);
                    }
                }
                return new ViewModelMessage(zonasFisicasResponse);
            }
            else
            {
                return new ViewModelMessage(diasEspecialesResponse);
            }
                

            
        }

        public void ZonaSeleccionada(TipoContrato t)
        {
            // ContratoActual is set first because FechaMinima, FechaMaxima and the
            // FechaSeleccionada setter all read it.
            ContratoActual = t;
            Descripcion = t.Descripcion;
            ZonaEscogida = true;
            Request.IdContrato = t.TipoId;
            // Type 4 has a fixed price and tries an end time Duracion minutes from now. Type 5
            // takes its end time from the calculator with a zero amount. Type 3 starts at the
            // minimum end time and leaves the amount to CalcularImporte. Any other type only gets
            // the fields set above.
            if (t.TipoContratoId == 4)
            {
                FechaMinima = DateTime.Now;
                FechaMaxima = DateTime.Now.AddMinutes(t.Duracion);
                FechaSeleccionada = DateTime.Now.AddMinutes(t.Duracion);
                Importe = t.Precio;
                ZonaAzul = false;
            }
            else if (t.TipoContratoId == 5)
            {
                CalculoTarifaParquimetros calculadora = new CalculoTarifaParquimetros(t, DiasEspeciales);
                RespuestaCalculo respuesta = calculadora.CalcularPorMinutos(t.Duracion);
                FechaSeleccionada = respuesta.HoraFin;
                Importe = 0;
                ZonaAzul = false;
            }
            else if (t.TipoContratoId == 3)
            {
                
                OnPropertyChanged("FechaMaxima");
                DateTime fechaMinima = FechaMinima;
                FechaSeleccionada = fechaMinima;
                HoraSeleccionada = fechaMinima.TimeOfDay;
                ZonaAzul = true;
                OnPropertyChanged("MaxTiempo");
                OnPropertyChanged("FechaMaxima");
            }
        }

        /// <summary>
        /// The calculator returns both the amount and the end time it actually charges for, which
        /// can differ from the requested time. The selection moves to that end time only when the
        /// requested time differs from the current one or the day changed. The bounds are
        /// re-announced because they are recomputed on read.
        /// </summary>
        public void CalcularImporte(DateTime tiempo, TipoContrato contrato, bool diaCambiado = false)
        {
            CalculoTarifaParquimetros calculadora = new CalculoTarifaParquimetros(contrato, DiasEspeciales);
            RespuestaCalculo respuesta = calculadora.CalcularPorFecha(tiempo);
            Importe = respuesta.Importe;

            if (tiempo != FechaSeleccionada || diaCambiado)
            {
                FechaSeleccionada = respuesta.HoraFin;
                HoraSeleccionada = respuesta.HoraFin.TimeOfDay;
            }
            OnPropertyChanged("MaxTiempo");
            OnPropertyChanged("FechaMaxima");
        }

        public void DiaCambiado(DateTime fecha)
        {
            // Starts from the first chargeable time on the chosen day, or FechaMinima if that is
            // later, and forces the selection to update through diaCambiado. ContratoActual must
            // already be set.
            CalculoTarifaParquimetros calculadora = new CalculoTarifaParquimetros(ContratoActual, DiasEspeciales);
            DateTime fechaCobrable = calculadora.ObtenerFechaCobrable(fecha);
            DateTime horaCobrable = fechaCobrable > FechaMinima ? fechaCobrable : FechaMinima;
            this.CalcularImporte(horaCobrable, ContratoActual, true);
        }

        public async Task<ViewModelMessage> ComprarParquimetro()
        {
            Request.Azul = ZonaAzul;

            if (Request.IsValid())
            {
                return new ViewModelMessage(await ApiServices.ComprarParquimetro(Request));
            }
            else
            {
                // When validation fails, the numeric code from IsValidCode is appended to the
                // message.
                long i = Request.IsValidCode();
                return ViewModelMessage.ErrorMessage(Language.ERROR_Campos + " Error Code " + i, ResponseResults.FIELD_EMPTY);
            }
        }

        /// <summary>
        /// For example, 135 gives "2h15min", 60 gives "1h", and 0 or a negative count gives "0min".
        /// </summary>
        public string FormatTime(int totalMinutes)
        {
            int totalHours = 0;
            while (totalMinutes >= 60)
            {
                totalHours++;
                totalMinutes = totalMinutes - 60;
            }
            int minutes = totalMinutes;

            string tiempo = string.Empty;
            if (totalHours > 0)
            {
                tiempo = totalHours + "h";
            }
            if (minutes > 0)
            {
                tiempo += minutes + "min";
            }
            if (totalHours == 0 && minutes <= 0)
            {
                tiempo = "0min";
            }
            return tiempo;
        }

        public void ActualizarFechaSeleccionada()
        {
            // Only blue zone purchases are recalculated, and an end time that has fallen below
            // FechaMinima is raised to it first.
            if (ZonaAzul)
            {
                if (FechaSeleccionada < FechaMinima)
                {
                    CalcularImporte(FechaMinima, ContratoActual);
                }
                else
                {
                    CalcularImporte(FechaSeleccionada, ContratoActual);
                }}
                
            
        }
    }
}

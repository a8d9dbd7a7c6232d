/*
 * Loads twelve notification preference switches from the API and sends each change back to it.
 * InicializarDatos fetches every preference by its Preferencias id and stops with an error message
 * at the first failed response. Otherwise it assigns the values through the public properties.
 * Each setter stores the value, calls a matching method that sends it with the same id through
 * ActualizarPreferencias, and then raises PropertyChanged. MostrarParquimetros is read-only and is
 * derived from the current country setting.
 */
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Models.ResponseModels;
using System.Threading.Tasks;

namespace Pegasus.Griffin.ViewModels
{
    public class AjustesViewModel : IdiomaViewModel
    {
        /// <summary>
        /// Backing fields for the switches. Outside their own property setters they are only read,
        /// so every write goes through a setter and triggers a save.
        /// </summary>
        bool _entrada;
        bool _salida;
        bool _publicidad;
        bool _finParquimetro;
        bool _multa;
        bool _porEmail;
        bool _inicioCarga;
        bool _finCarga;
        bool _errorCarga;
        bool _tarjetaCaducada;
        bool _renovacionError;
        bool _entidadAsociadaError;

        /// <summary>
        /// The field is stored before CambiarEntrada runs because that method reads the property
        /// back. Calling it first would send the previous value.
        /// </summary>
        public bool Entrada {
            get { return _entrada; }
            set
            {
                _entrada = value;
                CambiarEntrada();
                OnPropertyChanged("Entrada");
            }
        }
        public bool Salida { get { return _salida; } set { _salida = value; CambiarSalida(); OnPropertyChanged("Salida"); } }

        public bool FinParquimetro { get { return _finParquimetro; } set { _finParquimetro = value; CambiarFinParquimetro(); OnPropertyChanged("FinParquimetro"); } }

        /// <summary>
        /// Hides the parking meter options when the current country disables them. There is no
        /// setter and no change notification, so a binding sees the value only when it reads it.
        /// </summary>
        public bool MostrarParquimetros {
            get
            {
                return !ModGlobal.PaisActual.DesactivarParquimetros;
            }
        }

        public bool Multa { get { return _multa; } set { _multa = value; CambiarMulta(); OnPropertyChanged("Multa"); } }

        public bool Publicidad { get { return _publicidad; } set { _publicidad = value; SolicitarPublicidad(); OnPropertyChanged("Publicidad"); } }

        public bool PorEmail { get { return _porEmail; } set { _porEmail = value; FacturasPorEmail(); OnPropertyChanged("PorEmail"); } }

        public bool InicioCarga { get { return _inicioCarga; } set { _inicioCarga = value; IniciarCarga(); OnPropertyChanged("InicioCarga"); } }

        public bool FinCarga { get { return _finCarga; } set { _finCarga = value; FinalizarCarga(); OnPropertyChanged("FinCarga"); } }

        public bool ErrorCarga { get { return _errorCarga; } set { _errorCarga = value; ErrorDeCarga(); OnPropertyChanged("ErrorCarga"); } }

        public bool TarjetaCaducada { get { return _tarjetaCaducada; } set { _tarjetaCaducada = value; CaducidadTarjeta(); OnPropertyChanged("TarjetaCaducada"); } }

        public bool RenovacionError { get { return _renovacionError; } set { _renovacionError = value; ErrorRenovacion(); OnPropertyChanged("RenovacionError"); } }

        /// <summary>
        /// The backing field has a different name. The string passed to OnPropertyChanged must be
        /// the property name, or bindings to this switch will not refresh.
        /// </summary>
        public bool MiembroEntidadAsociadaError { get { return _entidadAsociadaError; } set { _entidadAsociadaError = value; ErrorMiembroEntidadAsociada();  OnPropertyChanged("MiembroEntidadAsociadaError"); } }

        #region Metodos

        /// <summary>
        /// Runs the base initialisation first. It then fetches the preferences one at a time, each
        /// awaited before the next request starts, so the load time grows with the number of
        /// switches.
        /// </summary>
        public override async Task<ViewModelMessage> InicializarDatos()
        {
            await base.InicializarDatos();

            // The enum value cast to int identifies the preference on the server. The update
            // method for each switch sends the same id, which pairs loading with saving.
            ApiResponse<bool> entradaResponse = await ApiServices.ObtenerPreferencias((int)Preferencias.Entrada);
            ApiResponse<bool> salidaResponse = await ApiServices.ObtenerPreferencias((int)Preferencias.Salida);
            ApiResponse<bool> publiResponse = await ApiServices.ObtenerPreferencias((int)Preferencias.Publicidad);
            ApiResponse<bool> parquimetroResponse = await ApiServices.ObtenerPreferencias((int)Preferencias.FinParquimetro);
            ApiResponse<bool> multaResponse = await ApiServices.ObtenerPreferencias((int)Preferencias.Multa);
            ApiResponse<bool> emailResponse = await ApiServices.ObtenerPreferencias((int)Preferencias.PorEmail);
            ApiResponse<bool> inicioCargaResponse = await ApiServices.ObtenerPreferencias((int)Preferencias.InicioCarga);
            ApiResponse<bool> tarjetaResponse = await ApiServices.ObtenerPreferencias((int)Preferencias.TarjetaCaducada);
            ApiResponse<bool> errorRenovacionResponse = await ApiServices.ObtenerPreferencias((int)Preferencias.ErrorRenovacion);
            ApiResponse<bool> finCargaResponse = await ApiServices.ObtenerPreferencias((int)Preferencias.FinCarga);
            ApiResponse<bool> errorCargaResponse = await ApiServices.ObtenerPreferencias((int)Preferencias.ErrorCarga);
            ApiResponse<bool> entidadAsociadaErrorResponse = await ApiServices.ObtenerPreferencias((int)Preferencias.ErrorMiembroEntidadAsociada);

            // A failed fetch is reported before any switch is set, so no default is sent over a
            // stored preference.
            foreach (var response in new[] { entradaResponse, salidaResponse, publiResponse, parquimetroResponse, multaResponse, emailResponse,
                inicioCargaResponse, tarjetaResponse, errorRenovacionResponse, finCargaResponse, errorCargaResponse, entidadAsociadaErrorResponse })
            {
                // Returns the first failed response in fetch order, wrapped in a ViewModelMessage.
                // Later failures are not reported, and none of the switches change.
                if (!response.Success)
                    return new ViewModelMessage(response);
            }

            // Assigning through the properties rather than the fields also runs each setter's
            // update call and its PropertyChanged notification.
            Entrada = entradaResponse.Data;
            Salida = salidaResponse.Data;
            Publicidad = publiResponse.Data;
            FinParquimetro = parquimetroResponse.Data;
            Multa = multaResponse.Data;
            PorEmail = emailResponse.Data;
            InicioCarga = inicioCargaResponse.Data;
            FinCarga = finCargaResponse.Data;
            ErrorCarga = errorCargaResponse.Data;
            TarjetaCaducada = tarjetaResponse.Data;
            RenovacionError = errorRenovacionResponse.Data;
            MiembroEntidadAsociadaError = entidadAsociadaErrorResponse.Data;

            // The success message carries no payload, because the loaded values are exposed
            // through the properties.
            return ViewModelMessage.SuccessMessage(null);
        }

        /// <summary>
        /// Declared async void so a property setter can call it without awaiting. The setter goes
        /// on to OnPropertyChanged as soon as this method yields, before the save completes. The
        /// result of ActualizarPreferencias is not used here.
        /// </summary>
        public async void SolicitarPublicidad()
        {
            await ApiServices.ActualizarPreferencias(Publicidad, (int)Preferencias.Publicidad);
        }

        public async void CambiarEntrada()
        {
            // Entrada already holds the new value, because the setter stored it before calling
            // this method.
            await ApiServices.ActualizarPreferencias(Entrada, (int)Preferencias.Entrada);
        }

        public async void CambiarSalida()
        {
            await ApiServices.ActualizarPreferencias(Salida, (int)Preferencias.Salida);
        }

        public async void CambiarFinParquimetro()
        {
            await ApiServices.ActualizarPreferencias(FinParquimetro, (int)Preferencias.FinParquimetro);
        }

        public async void CambiarMulta()
        {
            await ApiServices.ActualizarPreferencias(Multa, (int)Preferencias.Multa);
        }

        public async void FacturasPorEmail()
        {
            await ApiServices.ActualizarPreferencias(PorEmail, (int)Preferencias.PorEmail);
        }

        public async void IniciarCarga()
        {
            // Same pattern as the other update methods: the current property value is sent with
            // the id used to fetch it in InicializarDatos.
            await ApiServices.ActualizarPreferencias(InicioCarga, (int)Preferencias.InicioCarga);
        }

        public async void FinalizarCarga()
        {
            await ApiServices.ActualizarPreferencias(FinCarga, (int)Preferencias.FinCarga);
        }

        public async void ErrorDeCarga()
        {
            await ApiServices.ActualizarPreferencias(ErrorCarga, (int)Preferencias.ErrorCarga);
        }

        public async void CaducidadTarjeta()
        {
            await ApiServices.ActualizarPreferencias(TarjetaCaducada, (int)Preferencias.TarjetaCaducada);
        }

        public async void ErrorRenovacion()
        {
            await ApiServices.ActualizarPreferencias(RenovacionError, (int)Preferencias.ErrorRenovacion);
        }

        public async void ErrorMiembroEntidadAsociada()
        {
            // The id is ErrorMiembroEntidadAsociada, while the property is
            // MiembroEntidadAsociadaError. Both names must keep pointing at the same preference as
            // the fetch in InicializarDatos.
            await ApiServices.ActualizarPreferencias(MiembroEntidadAsociadaError, (int)Preferencias.ErrorMiembroEntidadAsociada);
        }

        #endregion
    }
}

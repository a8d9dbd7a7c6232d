/*
 * Drives the login screen. InicializarDatos must run first: it creates the LoginRequest that the
 * bound login and password properties read and write, and it prefills the login when the remember
 * flag is stored. IniciarSesion sends the request and rejects an outdated app version. It then
 * stores the session in memory and in VariablesPersistentes, records whether the customer has
 * cards and billing data, and saves. The isLogging flag keeps a second call from starting another
 * login while one is awaiting the server.
 */
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Models.ResponseModels;
using Pegasus.Griffin.Recursos;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Pegasus.Griffin.ViewModels
{
    class InicioSesionViewModel : BaseViewModel
    {
        /// <summary>
        /// Null until InicializarDatos runs; LoginCliente and ContrasenaCliente read and write
        /// straight into it.
        /// </summary>
        private LoginRequest LoginRequest;
        private LoginResponse LoginResponse;
        private bool isLogging;
        private bool _recordarCliente;
        public bool RecordarCliente
        {
            get
            {
                return _recordarCliente;
            }
            set
            {
                _recordarCliente = value;
                OnPropertyChanged("RecordarCliente");
            }
        }
        public string LoginCliente
        {
            get
            {
                return LoginRequest.Correo;
            }
            set
            {
                // The value must not be null, because it is trimmed before it is stored.
                LoginRequest.Correo = value.Trim();
                OnPropertyChanged("LoginCliente");
            }
        }

        public string ContrasenaCliente
        {
            get
            {
                return LoginRequest.Contrasena;
            }
            set
            {
                LoginRequest.Contrasena = value;
                OnPropertyChanged("ContrasenaCliente");
            }
        }

        public override async Task<ViewModelMessage> InicializarDatos()
        {
            LoginRequest = new LoginRequest("", "");
            RecordarCliente = VariablesPersistentes.LeerBooleano("RecordarCliente");
            if (RecordarCliente)
            {
                LoginCliente = VariablesPersistentes.LeerString("LoginCliente");
                LoginRequest.Correo = VariablesPersistentes.LeerString("LoginCliente");
            }

            // Completes at once; everything above runs synchronously.
            await Task.Delay(0);

            return ViewModelMessage.SuccessMessage();
        }

        public async Task<ViewModelMessage> IniciarSesion()
        {
            // A login already in progress, or a request that fails its own checks, goes to the
            // final return, which reports the request's first error code.
            if (LoginRequest.IsValid() && !isLogging)
            {
                isLogging = true;
                var inicioSesionResponse = await ApiServices.IniciarSesion(LoginRequest);

                if (inicioSesionResponse.Success)
                {
                    LoginResponse = inicioSesionResponse.Data;
                    // On an outdated version it returns before anything is persisted.
                    if (!Utils.VersionCorrecta(LoginResponse.Version))
                    {
                        isLogging = false;
                        return ViewModelMessage.ErrorMessage(Language.ERROR_Version, ResponseResults.VERSION_UNUPDATED);
                    }
                    // With remembering off, the stored login is overwritten with an empty string.
                    VariablesPersistentes.EscribirBooleano("RecordarCliente", RecordarCliente);
                    if (RecordarCliente)
                    {
                        VariablesPersistentes.EscribirString("LoginCliente", LoginCliente);
                    }
                    else
                    {
                        VariablesPersistentes.EscribirString("LoginCliente", "");
                    }
                    // The token is kept both in ModGlobal for later calls and in storage with its
                    // expiry; the client id is stored in its string form.
                    ModGlobal.Token = LoginResponse.Token;
                    VariablesPersistentes.EscribirString("TokenCliente", LoginResponse.Token);
                    VariablesPersistentes.EscribirString("TokenCaducidad", LoginResponse.Caducidad);
                    VariablesPersistentes.EscribirString("IdCliente", $"{LoginResponse.IdCliente}");
                    ModGlobal.ClientId = LoginResponse.IdCliente;
                    // The language is applied and stored only when the server sends a non-empty
                    // one.
                    if (!string.IsNullOrEmpty(LoginResponse.Idioma))
                    {
                        SetIdioma(LoginResponse.Idioma);
                        VariablesPersistentes.EscribirString("Idioma", LoginResponse.Idioma);
                    }
                    
                    // tarjetasResponse holds the card list from ObtenerTarjetas. Plates are
                    // fetched only when there is at least one card.
                    var tarjetasResponse = await ApiServices.ObtenerTarjetas();

                    // TieneTarjetas ends true only when the call succeeds with at least one card.
                    // In every other case the stored plates are removed and the flag is false.
                    if (tarjetasResponse.Success)
                    {
                        if (tarjetasResponse.Data != null && tarjetasResponse.Data.Count > 0)
                        {
                            VariablesPersistentes.EscribirBooleano("TieneTarjetas", true);
                            var matriculasResponse = await ApiServices.ObtenerMatriculas();

                            var num = 0;
                            // Old entries are removed before writing, so a shorter new list leaves
                            // no leftover higher indexes.
                            EliminarMatriculasPersistencia();
                            // Entries are written as QR0/Matricula0, QR1/Matricula1, and so on, in
                            // the order returned; a failed plate request leaves none.
                            foreach (var matricula in matriculasResponse.Data ?? new List<Matricula>())
                            {
                                VariablesPersistentes.EscribirString("QR" + num.ToString(), matricula.CodigoQR);
                                VariablesPersistentes.EscribirString("Matricula" + num.ToString(), matricula.NumeroMatricula);
                                num++;
                            }
                        }
                        else
                        {
                            EliminarMatriculasPersistencia();
                            VariablesPersistentes.EscribirBooleano("TieneTarjetas", false);
                        }
                    }
                    else
                    {
                        EliminarMatriculasPersistencia();
                        VariablesPersistentes.EscribirBooleano("TieneTarjetas", false);
                    }

                    var datosFacturacionResponse = await ApiServices.ObtenerDatosFacturacion();

                    if (datosFacturacionResponse.Success)
                    {
                        // TieneFacturacion is true only when billing data exists with a non-empty
                        // NIF.
                        if (datosFacturacionResponse.Data != null && !string.IsNullOrEmpty(datosFacturacionResponse.Data.NIF))
                        {
                            VariablesPersistentes.EscribirBooleano("TieneFacturacion", true);
                        }
                        else
                        {
                            VariablesPersistentes.EscribirBooleano("TieneFacturacion", false);
                        }
                    }
                    else
                    {
                        VariablesPersistentes.EscribirBooleano("TieneFacturacion", false);
                    }

                    // These flags are only ever set to true here; any other result code leaves
                    // their stored values untouched.
                    if (inicioSesionResponse.ResultEnum == ResponseResults.MUST_CHANGE_PASSWORD)
                        VariablesPersistentes.EscribirBooleano("Recuperacion", true);
                    else if (inicioSesionResponse.ResultEnum == ResponseResults.MUST_UPDATE_DATA)
                        VariablesPersistentes.EscribirBooleano("PrimeraVez", true);
                    else if (inicioSesionResponse.ResultEnum == ResponseResults.MUST_CHANGE_EVERYTHING)
                    {
                        VariablesPersistentes.EscribirBooleano("Recuperacion", true);
                        VariablesPersistentes.EscribirBooleano("PrimeraVez", true);
                    }

                    // Called once, after all values for this login are written.
                    await VariablesPersistentes.GuardarCambios();
                }
                isLogging = false;
                // The login response is returned even when the card or billing requests failed;
                // those failures only affect the stored flags.
                return new ViewModelMessage(inicioSesionResponse);
            }
            isLogging = false;
            return LoginRequest.GetFirstErrorCode();
        }

        /// <summary>
        /// Deletes QR/Matricula pairs from index 0 upward and stops at the first index whose QR or
        /// Matricula entry cannot be removed. With QR0 to QR2 stored, it removes 0, 1 and 2 and
        /// stops at 3. The Matricula entry is not tried when the QR removal fails, and entries past
        /// a gap are kept.
        /// </summary>
        private void EliminarMatriculasPersistencia()
        {
            bool eliminado = true;
            int i = 0;
            while (eliminado)
            {
                eliminado = VariablesPersistentes.EliminarVariable("QR" + i.ToString());
                eliminado = eliminado && VariablesPersistentes.EliminarVariable("Matricula" + i.ToString());
                i++;
            }
        }
    }
}

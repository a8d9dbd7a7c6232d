/*
 * Handles password recovery for an e-mail address held in a validating wrapper. InicializarDatos
 * adds the non-null rule, so it must run before RecuperarContrasena. That method checks the
 * address, then the app version against the server, and only then asks the server to start
 * recovery.
 */
using System;
using System.Threading.Tasks;
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Models.ResponseModels;
using Pegasus.Griffin.ReglasValidacion;
using Pegasus.Griffin.Recursos;

namespace Pegasus.Griffin.ViewModels
{
    class RecuperarViewModel : BaseViewModel
    {
        private ObjetoValidable<string> _correo = new ObjetoValidable<string>();

        public string Correo
        {
            get
            {
                return _correo.Valor;
            }
            set
            {
                // The value must not be null, because it is trimmed.
                _correo.Valor = value.Trim();
                OnPropertyChanged("Correo");
            }
        }

        public override async Task<ViewModelMessage> InicializarDatos()
        {
            _correo.Validaciones.Add(new CampoNoNulo());
            await Task.Delay(0);

            return ViewModelMessage.SuccessMessage();
        }

        public async Task<ViewModelMessage> RecuperarContrasena()
        {
            if (_correo.EsValido())
            {
                // A failed version call returns the server's own message and result code.
                var response = await ApiServices.ComprobarVersion();
                if (!response.Success)
                {
                    return ViewModelMessage.ErrorMessage(response.ResultMessage, response.ResultEnum);
                }
                if (!Utils.VersionCorrecta(response.Data))
                    return ViewModelMessage.ErrorMessage(Language.ERROR_Version, ResponseResults.VERSION_UNUPDATED);

                var recuperarResponse = await ApiServices.RecuperarContrasena(Correo);
                return new ViewModelMessage(recuperarResponse);
            }
            else
                return ViewModelMessage.ErrorMessage(Language.ERROR_Campos, ResponseResults.SERVER_ERROR);
        }
    }
}

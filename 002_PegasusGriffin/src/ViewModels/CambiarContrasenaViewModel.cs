/*
 * Keeps the old and new passwords in a ContrasenaRequest, which is sent as it is, while the
 * confirmation stays here and is compared only locally. CambiarContrasena runs the request's own
 * IsValid first, then the confirmation check. ApiServices.ActualizarContrasena is called only when
 * both checks pass.
 */
using System.Threading.Tasks;
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Models.ResponseModels;
using Pegasus.Griffin.Recursos;

namespace Pegasus.Griffin.ViewModels
{
    /// <summary>
    /// Changes the password. In a mandatory change the old password comes from the login and is
    /// not typed again.
    /// </summary>
    class CambiarContrasenaViewModel : BaseViewModel
    {
        #region Propiedades

        /// <summary>
        /// ContrasenaAntigua and ContrasenaNueva read and write this object's fields directly, so
        /// the values the page binds are exactly the values sent.
        /// </summary>
        private ContrasenaRequest ContrasenaRequest = new ContrasenaRequest();

        public bool MandatoryChange { get; set; }

        public string ContrasenaAntigua
        {
            get { return ContrasenaRequest.ContrasenaAntigua; }
            set
            {
                ContrasenaRequest.ContrasenaAntigua = value;
                OnPropertyChanged(nameof(ContrasenaAntigua));
            }
        }

        public string ContrasenaNueva
        {
            get { return ContrasenaRequest.ContrasenaNueva; }
            set
            {
                ContrasenaRequest.ContrasenaNueva = value;
                OnPropertyChanged(nameof(ContrasenaNueva));
            }
        }

        /// <summary>
        /// Starts as an empty string, so when nothing has been typed it differs from any non-empty
        /// new password.
        /// </summary>
        private string _contrasenaNuevaConfirmacion = "";

        public string ContrasenaNuevaConfirmacion
        {
            get { return _contrasenaNuevaConfirmacion; }
            set
            {
                _contrasenaNuevaConfirmacion = value;
                OnPropertyChanged(nameof(ContrasenaNuevaConfirmacion));
            }
        }

        #endregion

        #region Overrides

        public override async Task<ViewModelMessage> InicializarDatos()
        {
            // There is nothing to load; the zero delay only gives the override something to await.
            await Task.Delay(0);
            return ViewModelMessage.SuccessMessage();
        }

        #endregion

        #region Functions

        /// <summary>
        /// Empty fields are reported before a weak new password, and both before a confirmation
        /// that does not match.
        /// </summary>
        public async Task<ViewModelMessage> CambiarContrasena()
        {
            if (!ContrasenaRequest.IsValid())
            {
                // Once IsValid has failed, empty fields are picked out here, and any other failure
                // of IsValid is reported as a weak password.
                if (string.IsNullOrEmpty(ContrasenaAntigua) || string.IsNullOrEmpty(ContrasenaNueva))
                    return ViewModelMessage.ErrorMessage(Language.ERROR_Campos, ResponseResults.FIELD_EMPTY);

                return ViewModelMessage.ErrorMessage(Language.ERROR_ContrasenaDebil, ResponseResults.FIELD_INCORRECT);
            }

            // This is an ordinal, case-sensitive comparison, and it runs only after the request
            // has passed IsValid.
            if (ContrasenaNueva != ContrasenaNuevaConfirmacion)
                return ViewModelMessage.ErrorMessage(Language.ERROR_ConfirmacionContra, ResponseResults.FIELD_INCORRECT);

            return new ViewModelMessage(await ApiServices.ActualizarContrasena(ContrasenaRequest));
        }

        #endregion
    }
}

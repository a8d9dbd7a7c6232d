using System.Collections.Generic;
using System.Threading.Tasks;
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Models.ResponseModels;
using Pegasus.Griffin.Recursos;

namespace Pegasus.Griffin.ViewModels
{
    /// <summary>
    /// Main menu: checks the session on entry and decides which start-up popup (tutorial, server
    /// message or rating prompt) the page may show.
    /// </summary>
    class MenuPrincipalViewModel : BaseViewModel
    {
        #region Propiedades

        /// <summary>
        /// Set from the session check; the message itself is fetched by ObtenerMensaje.
        /// </summary>
        public bool MostrarMensaje { get; private set; }

        public bool MostrarTutorialTarjetas { get; private set; }
        public bool MostrarTutorialMatriculas { get; private set; }
        public bool MostrarTutorialFacturas { get; private set; }

        public MessageResponse Mensaje { get; private set; }

        /// <summary>
        /// Null when the client never answered the rating prompt or the lookup failed.
        /// </summary>
        public ClientRatingResponse ValoracionCliente { get; private set; }

        #endregion

        #region Overrides

        /// <summary>
        /// A failed check or an outdated app returns an error, and the page then ends the session.
        /// A successful check keeps its result code, so CLIENT_BLOCKED reaches the page.
        /// </summary>
        public override async Task<ViewModelMessage> InicializarDatos()
        {
            ApiResponse<TokenResponse> response = await ApiServices.ComprobarToken();

            if (!response.Success)
                return new ViewModelMessage(response);

            if (!Utils.VersionCorrecta(response.Data.Version))
                return ViewModelMessage.ErrorMessage(Language.ERROR_Version, ResponseResults.VERSION_UNUPDATED);

            MostrarMensaje = response.Data.MostrarMensaje;

            // The tutorials go card, then plate, then billing data. "NO" in any of them stores
            // NoMostrarTutorial and silences all three.
            bool tutorial = !VariablesPersistentes.LeerBooleano("NoMostrarTutorial");
            bool tarjetas = VariablesPersistentes.LeerBooleano("TieneTarjetas");
            bool matriculas = false;

            if (tutorial && tarjetas)
            {
                ApiResponse<List<Matricula>> matriculasResponse = await ApiServices.ObtenerMatriculas();
                // A failed lookup counts as having plates, so no tutorial is offered by mistake.
                matriculas = !matriculasResponse.Success || matriculasResponse.Data.Count > 0;
            }

            MostrarTutorialTarjetas = tutorial && !tarjetas;
            MostrarTutorialMatriculas = tutorial && tarjetas && !matriculas;
            MostrarTutorialFacturas = tutorial && tarjetas && matriculas && !VariablesPersistentes.LeerBooleano("TieneFacturacion");

            return new ViewModelMessage(response);
        }

        #endregion

        #region Functions

        /// <summary>
        /// Fails when the server has no message to show, so the page shows no popup.
        /// </summary>
        public async Task<ViewModelMessage> ObtenerMensaje()
        {
            ApiResponse<MessageResponse> response = await ApiServices.ObtenerMensaje();

            if (response.Success && response.Data == null)
                return ViewModelMessage.ErrorMessage(Language.NoDatos, ResponseResults.ENTITY_NOTFOUND);

            Mensaje = response.Data;
            return new ViewModelMessage(response);
        }

        public async Task ObtenerRating()
        {
            ApiResponse<ClientRatingResponse> response = await ApiServices.ObtenerValoracion();
            ValoracionCliente = response.Success ? response.Data : null;
        }

        #endregion
    }
}

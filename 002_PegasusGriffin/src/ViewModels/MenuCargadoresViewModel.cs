using System.Threading.Tasks;
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Models.ResponseModels;
using Pegasus.Griffin.Recursos;

namespace Pegasus.Griffin.ViewModels
{
    /// <summary>
    /// Charging hub. A new charge needs one of the client's plates inside a car park.
    /// </summary>
    class MenuCargadoresViewModel : BaseViewModel
    {
        public override async Task<ViewModelMessage> InicializarDatos()
        {
            await Task.Delay(0);
            return ViewModelMessage.SuccessMessage();
        }

        /// <summary>
        /// Fails with NO_PLATES_IN_PARK when no plate is parked, so the page can show why.
        /// </summary>
        public async Task<ViewModelMessage> TieneMatriculasEnParking()
        {
            ApiResponse<bool> response = await ApiServices.ObtenerHayMatriculasEnParking();

            if (response.Success && !response.Data)
                return ViewModelMessage.ErrorMessage(Language.NuevaCarga_Info, ResponseResults.NO_PLATES_IN_PARK);

            return new ViewModelMessage(response);
        }
    }
}

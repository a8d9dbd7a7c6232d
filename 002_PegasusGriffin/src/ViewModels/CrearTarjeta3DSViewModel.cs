using System.Threading.Tasks;
using Pegasus.Griffin.Models;

namespace Pegasus.Griffin.ViewModels
{
    /// <summary>
    /// Backs the hosted card pages. The card data goes straight to the bank's page, so the app only
    /// checks that the session token is still valid before loading it.
    /// </summary>
    class CrearTarjeta3DSViewModel : BaseViewModel
    {
        public override async Task<ViewModelMessage> InicializarDatos()
        {
            await Task.Delay(0);
            return ViewModelMessage.SuccessMessage();
        }

        public async Task<ViewModelMessage> ComprobarToken()
        {
            return new ViewModelMessage(await ApiServices.ComprobarToken());
        }
    }
}

using System.Threading.Tasks;
using Pegasus.Griffin.Models;

namespace Pegasus.Griffin.ViewModels
{
    /// <summary>
    /// Account menu. Its only server call is the deletion of the client's account.
    /// </summary>
    class MenuMiCuentaViewModel : BaseViewModel
    {
        public override async Task<ViewModelMessage> InicializarDatos()
        {
            await Task.Delay(0);
            return ViewModelMessage.SuccessMessage();
        }

        /// <summary>
        /// Deletes the account on the server; the page then clears the local session.
        /// </summary>
        public async Task<ViewModelMessage> Baja()
        {
            return new ViewModelMessage(await ApiServices.EliminarCliente());
        }
    }
}

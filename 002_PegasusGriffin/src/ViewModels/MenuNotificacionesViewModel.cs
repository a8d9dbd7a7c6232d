using System.Collections.Generic;
using System.Threading.Tasks;
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Models.ResponseModels;
using Pegasus.Griffin.Recursos;

namespace Pegasus.Griffin.ViewModels
{
    /// <summary>
    /// Notifications inbox. The server offers no notifications, so loading always answers that
    /// the feature is not implemented, as the account menu does.
    /// </summary>
    class MenuNotificacionesViewModel : BaseViewModel
    {
        public List<Notificacion> NotificacionesCliente = new List<Notificacion>();

        public int PaginaActual => 1;

        public int MaxPaginas => 1;

        public override async Task<ViewModelMessage> InicializarDatos()
        {
            await Task.Delay(0);
            return ViewModelMessage.ErrorMessage(Language.ERROR_NoImplementado, ResponseResults.UNEXPECTED_ERROR);
        }
    }
}

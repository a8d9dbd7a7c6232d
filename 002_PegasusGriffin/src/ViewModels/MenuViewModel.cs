/*
 * Supplies the app version for the menu; its initialization loads nothing and always reports
 * success.
 */
using System;
using System.Threading.Tasks;
using Pegasus.Griffin.Models;

namespace Pegasus.Griffin.ViewModels
{
    class MenuViewModel : BaseViewModel
    {
        public override async Task<ViewModelMessage> InicializarDatos()
        {
            await Task.Delay(0);
            return ViewModelMessage.SuccessMessage(null);
        }
        public string Version => ModGlobal.Version;
    }
}

using Pegasus.Griffin.Recursos;
using Pegasus.Griffin.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pegasus.Griffin.Views
{
    public partial class MenuMiCuenta : ToolbarPage
    {
        /// <summary>
        /// Field initializers run before the ToolbarPage constructor, so this exists when
        /// InicializarFormulario is called.
        /// </summary>
        private MenuMiCuentaViewModel ViewModel = new MenuMiCuentaViewModel();
    }
}

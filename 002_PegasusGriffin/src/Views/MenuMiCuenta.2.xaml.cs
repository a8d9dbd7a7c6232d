using Pegasus.Griffin.Recursos;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pegasus.Griffin.Views
{
    public partial class MenuMiCuenta : ToolbarPage
    {
    }
}

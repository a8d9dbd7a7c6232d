/*
 * Sets up the Registro toolbar page: each instance creates its own RegistroViewModel, then loads
 * its XAML layout.
 */
using Pegasus.Griffin.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pegasus.Griffin.Views
{
    public partial class Registro : ToolbarPage
    {
        private RegistroViewModel ViewModel = new RegistroViewModel();
        public Registro()
        {
            // Loads this partial class's XAML markup, so its named controls exist only after this
            // call.
            InitializeComponent();

        }
    }
}

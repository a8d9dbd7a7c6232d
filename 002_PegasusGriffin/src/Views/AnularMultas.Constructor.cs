/*
 * Builds the AnularMultas page from its XAML and gives it its own AnularMultaViewModel instance.
 */
using Pegasus.Griffin.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pegasus.Griffin.Views
{
    public partial class AnularMultas : ToolbarPage
    {
        private readonly AnularMultaViewModel ViewModel = new AnularMultaViewModel();


        public AnularMultas()
        {
            // Loads the XAML-defined controls, which must exist before anything touches them.
            InitializeComponent();
        }
    }
}

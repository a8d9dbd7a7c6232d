using System.Threading.Tasks;
using Pegasus.Griffin.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pegasus.Griffin.Views
{
    // ---------------------------------------------------------------------------------
    // Anular multa
    // ---------------------------------------------------------------------------------
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AnularMultas : ToolbarPage
    {
        // -----------------------------------------------------------------------------
        // Constructor
        // -----------------------------------------------------------------------------
        public AnularMultas()
        {
            InitializeComponent();

            // Set in code as well as bound in XAML.
            BackgroundColor = Constantes.DisabledColor;
        }

        protected override bool OnBackButtonPressed()
        {
            // Runs the cancel on a background task without awaiting, so back navigation is never
            // held up by the socket; any exception it throws stays inside the task and never
            // reaches this method.
            Task.Run(async () =>
            {
                await Socket.Cancelar();
            });

            return base.OnBackButtonPressed();
        }
    } // Final de la clase
} // Final del namespace

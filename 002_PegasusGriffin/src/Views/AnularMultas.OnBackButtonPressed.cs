/*
 * Handles the hardware back button for this page by deferring entirely to the inherited handler.
 */
using System.Threading.Tasks;
using Pegasus.Griffin.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pegasus.Griffin.Views
{
    // ---------------------------------------------------------------------------------
    // Anular multa
    // ---------------------------------------------------------------------------------
    public partial class AnularMultas : ToolbarPage
    {
        protected override bool OnBackButtonPressed()
        {
            // Returning true would cancel back navigation, so passing the inherited result through
            // leaves that decision to the base page.
            return base.OnBackButtonPressed();
        }
    } // Final de la clase
} // Final del namespace

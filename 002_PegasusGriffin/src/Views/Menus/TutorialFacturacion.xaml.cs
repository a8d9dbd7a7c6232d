/*
 * An invoicing tutorial popup, bound to its own TutorialViewModel, publishes the user's choice as
 * "SI", "LATER" or "NO" on the "TutorialFacturas" message; the back button and background taps do
 * not dismiss it.
 */
using Pegasus.Griffin.ViewModels.Menus;
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pegasus.Griffin.Views.Menus
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TutorialFacturacion : PopupPage
    {
        TutorialViewModel ViewModel = new TutorialViewModel();

        public TutorialFacturacion()
        {
            BindingContext = ViewModel;

            InitializeComponent();
        }

        public void OnAccept(object s, EventArgs e)
        {
            // The handlers only publish the choice and do not close the popup themselves.
            MessagingCenter.Send<object, string>(this, "TutorialFacturas", "SI");
        }

        public void OnLater(object s, EventArgs e)
        {
            MessagingCenter.Send<object, string>(this, "TutorialFacturas", "LATER");
        }

        public void OnNever(object s, EventArgs e)
        {
            MessagingCenter.Send<object, string>(this, "TutorialFacturas", "NO");
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press handled, so it cannot pop the popup.
            return true;
        }

        protected override bool OnBackgroundClicked()
        {
            return false;
        }
    }
}

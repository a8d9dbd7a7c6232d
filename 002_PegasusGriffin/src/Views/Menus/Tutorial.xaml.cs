/*
 * Tutorial popup whose three button handlers send the user's choice over MessagingCenter as a
 * "Tutorial" message with a different string for each choice. Neither the back button nor a tap
 * outside closes it.
 */
using Pegasus.Griffin.ViewModels.Menus;
using System;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using Rg.Plugins.Popup.Pages;

namespace Pegasus.Griffin.Views.Menus
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Tutorial : Rg.Plugins.Popup.Pages.PopupPage
    {
        TutorialViewModel ViewModel = new TutorialViewModel();

        public Tutorial()
        {
            // Set before InitializeComponent so bindings created while loading the XAML find the
            // view model.
            BindingContext = ViewModel;

            InitializeComponent();

        }

        public void OnAccept(Object s,EventArgs e)
        {           
            // Subscribers must use sender type object and payload string to receive this.
            MessagingCenter.Send<object, string>(this, "Tutorial", "SI");
        }

        public void OnLater(Object s, EventArgs e)
        {
            MessagingCenter.Send<object, string>(this, "Tutorial", "LATER");
        }

        public void OnNever(Object s, EventArgs e)
        {
            MessagingCenter.Send<object, string>(this, "Tutorial", "NO");
        }
        //Disable Hardware BackButton 
        protected override bool OnBackButtonPressed()
        {
            // True marks the press as handled, keeping the popup open.
            return true;
        }

        //Disable Close when touching outside PopupPage
        protected override bool OnBackgroundClicked()
        {
            return false;
        }
    }
}

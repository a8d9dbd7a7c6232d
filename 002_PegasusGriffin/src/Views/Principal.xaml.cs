/*
 * Main menu page that binds a menu view model, hides the navigation bar, clears leftover popups,
 * and opens the locator, identification and language screens.
 */
using Plugin.PushNotification;
using Pegasus.Griffin.ViewModels;
using Pegasus.Griffin.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;
using System;

namespace Pegasus.Griffin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Principal : ContentPage
    {
        MenuViewModel ViewModel = new MenuViewModel();

        public Principal()
        {
            InicializarFormulario();
        }

        void InicializarFormulario()
        {
            // Set before InitializeComponent so the elements built from the XAML inherit it.
            BindingContext = ViewModel;
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            // If popups remain from an earlier screen, a loading popup is pushed and then all
            // popups are popped; neither call is awaited.
            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                PopupNavigation.Instance.PushAsync(new LoadingPage(""));
                PopupNavigation.Instance.PopAllAsync();
            }
        }

        async void OnLocalizadorButtonPressed(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new Localizador());
        }

        async void OnPrivateAreaButtonPressed(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new Identificacion());
        }

        async void OnLanguageButtonPressed(object sender, EventArgs e)
        {
            // Language choice opens as a popup, leaving the navigation stack unchanged.
            await PopupNavigation.Instance.PushAsync(new CambioIdioma());
        }
    }
}

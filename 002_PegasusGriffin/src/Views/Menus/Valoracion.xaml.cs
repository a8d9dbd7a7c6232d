/*
 * Shows a rating prompt as a popup. Each button records the choice "SI", "NO" or "NUNCA" through
 * the view model while a loading popup covers the screen, then closes every popup. The accept
 * button opens a store page before recording its choice.
 */
using Pegasus.Griffin.Controls;
using Pegasus.Griffin.ViewModels.Menus;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace Pegasus.Griffin.Views.Menus
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Valoracion: Rg.Plugins.Popup.Pages.PopupPage
    {
        private ValoracionViewModel ViewModel = new ValoracionViewModel();

        public Valoracion()
        {
            // The context is set before InitializeComponent, so the bindings it creates already
            // find the view model.
            BindingContext = ViewModel;

            InitializeComponent();
        }

        public async void OnAccept(object s, EventArgs e)
        {
            // If the platform code is "AND" the first address is opened, otherwise the second.
            await Launcher.OpenAsync(new Uri(Utils.ObtenerPlataforma() == "AND" ? "https://play.google.com/store/apps/details?id=ipkhApp.Droid" : "https://itunes.apple.com/us/app/evteren/id1219330408?l=es&ls=1&mt=8"));
            await PopupNavigation.Instance.PushAsync(new LoadingPage(string.Empty), true);
            await ViewModel.ActualizarValoracion("SI");
            // PopAllAsync removes both the loading page and this prompt.
            await PopupNavigation.Instance.PopAllAsync(true);
        }

        public async void OnLater(object s, EventArgs e)
        {
            await PopupNavigation.Instance.PushAsync(new LoadingPage(string.Empty), true);
            await ViewModel.ActualizarValoracion("NO");
            await PopupNavigation.Instance.PopAllAsync(true);
        }

        public async void OnNever(object s, EventArgs e)
        {
            await PopupNavigation.Instance.PushAsync(new LoadingPage(string.Empty), true);
            await ViewModel.ActualizarValoracion("NUNCA");
            await PopupNavigation.Instance.PopAllAsync(true);
        }

        /// <summary>
        /// Returning true consumes the back button, so the prompt stays open.
        /// </summary>
        protected override bool OnBackButtonPressed() => true;

        /// <summary>
        /// Returning false keeps a tap outside the popup from closing it.
        /// </summary>
        protected override bool OnBackgroundClicked() => false;

    }
}

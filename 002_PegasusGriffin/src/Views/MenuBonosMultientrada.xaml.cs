/*
 * Lists the user's multi-entry pass contracts, loading them behind a popup spinner and leaving the
 * page if loading fails. Tapping a contract or buying a pass pushes a page and subscribes to the
 * "Bono" message, which refreshes the list; OnAppearing unsubscribes, so the refresh listens only
 * while a pushed page is open.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Pegasus.Griffin.Controls;
using Pegasus.Griffin.ViewModels;
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Recursos;
using Rg.Plugins.Popup.Pages;

namespace Pegasus.Griffin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuBonosMultientrada : ToolbarPage
    {
        BonosMultientradaViewModel ViewModel = new BonosMultientradaViewModel();
        /// <summary>
        /// Bottom safe-area inset saved by OnAppearing and given to BoxPadding after the list is
        /// built.
        /// </summary>
        double lowPadding;

        protected async override void InicializarFormulario()
		{
			await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new LoadingPage(""), true);

			var result = await ViewModel.InicializarDatos();

            if (!result.Success)
            {
                await DisplayAlert(Language.ERROR, result.Message, Language.Aceptar);
                if (result.Code == Models.ResponseModels.ResponseResults.TOKEN_INCORRECT)
                {
                    await CerrarSesion();
                }
                await Navigation.PopAsync();
            }
            else
            {
                BindingContext = ViewModel;
                // Runs only on success, so BoxPadding and BonosView exist only past this point.
                InitializeComponent();

                BoxPadding.HeightRequest = lowPadding;
                BonosView.ItemsSource = ViewModel.Contratos;
                BonosView.ItemTapped += ContractItemTapped;
            }

            // The loading popup is removed on both paths.
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
		}

        void ContractItemTapped(object sender, EventArgs e)
        {
            MessagingCenter.Subscribe<object>(this, "Bono", OnBonosChanged);
            var selectedItem = (Contrato)BonosView.SelectedItem;
            Navigation.PushAsync(new MiContratoDetalle(selectedItem, selectedItem.Nombre));
            // Clearing the selection lets the same contract be tapped again.
            BonosView.SelectedItem = null;
        }

        protected async void OnBonosChanged(object s)
        {
            await ViewModel.ActualizarTabla();
        }

        void ComprarBono(object sender, EventArgs e) {
			Navigation.PushAsync(new ListaBonosMultientrada());
			MessagingCenter.Subscribe<object>(this, "Bono", OnBonosChanged);
		}

        protected override void OnAppearing()
		{
			base.OnAppearing();

			var SafeInsets = On<Xamarin.Forms.PlatformConfiguration.iOS>().SafeAreaInsets();
			lowPadding = SafeInsets.Bottom;
			// The bottom inset is left out of the page padding because the spacer box carries it
			// instead.
			SafeInsets.Bottom = 0;
			Padding = SafeInsets;

			SetTitle(Language.MenuBonos_Titulo);

			MessagingCenter.Unsubscribe<object>(this, "Bono");
		}
    }
}

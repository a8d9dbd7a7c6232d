/*
 * Shows a paged list of the user's subscription contracts. InicializarFormulario shows a loading
 * popup and loads data through the view model. On failure it alerts, signs out on a token error
 * and leaves the page. On success it builds the XAML view and binds the list. Opening the purchase
 * page or a contract's detail subscribes to the "Abono" message so the table refreshes, and
 * OnAppearing drops that subscription whenever this page shows again.
 */
using System;
using Pegasus.Griffin.ViewModels;
using Rg.Plugins.Popup.Services;
using Pegasus.Griffin.Controls;
using Pegasus.Griffin.Models.ResponseModels;
using Pegasus.Griffin.Recursos;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace Pegasus.Griffin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuContratosAbonados : ToolbarPage
    {
        private ContratosAbonadosViewModel ViewModel = new ContratosAbonadosViewModel();
        private double lowPadding;

        protected async override void InicializarFormulario()
        {
            await PopupNavigation.Instance.PushAsync(new LoadingPage(""), true);

            var result = await ViewModel.InicializarDatos();
            if (!result.Success)
            {
                await DisplayAlert(Language.ERROR, result.Message, Language.Aceptar);
                if (result.Code == ResponseResults.TOKEN_INCORRECT)
                    await CerrarSesion();

                await Navigation.PopAsync();
            }
            else
            {
                // The binding context is set before InitializeComponent so bindings resolve when
                // the controls are created, and named controls such as BoxPadding exist only after
                // that call.
                BindingContext = ViewModel;
                InitializeComponent();

                // The bottom safe-area inset that OnAppearing stripped from the page padding is
                // given to this box instead.
                BoxPadding.HeightRequest = lowPadding;

                AbonosView.ItemsSource = ViewModel.Contratos;
                AbonosView.ItemTapped += ContractItemTapped;
            }

            // Reached on both branches, so the loading popup is always removed, after leaving the
            // page on failure.
            await PopupNavigation.Instance.PopAsync(true);
        }

        private void ComprarContratos(object sender, EventArgs e)
        {
            Navigation.PushAsync(new ListaAbonosMensuales());
            // Subscribing here means the refresh listens only while the pushed page is on top,
            // since OnAppearing unsubscribes on return.
            MessagingCenter.Subscribe<object>(this, "Abono", OnAbonosChanged);
        }

        private void ContractItemTapped(object sender, EventArgs e)
        {
            var item = (Contrato)AbonosView.SelectedItem;
            Navigation.PushAsync(new MiAbonoDetalle(item, item.Nombre));
            AbonosView.SelectedItem = null;

            MessagingCenter.Subscribe<object>(this, "Abono", OnAbonosChanged);
        }

        protected async void OnAbonosChanged(object s)
        {
            await ViewModel.ActualizarTabla();
        }

        protected async void PaginaSiguiente(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PushAsync(new LoadingPage(""), true);

            await ViewModel.PaginaSiguiente();

            await PopupNavigation.Instance.PopAsync(true);
        }

        protected async void PaginaAnterior(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PushAsync(new LoadingPage(""), true);

            await ViewModel.PaginaAnterior();

            await PopupNavigation.Instance.PopAsync(true);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Takes the iOS safe-area insets, keeps the bottom value for BoxPadding and zeroes it
            // in the page padding.
            var padd = On<iOS>().SafeAreaInsets();
            lowPadding = padd.Bottom;
            padd.Bottom = 0;
            Padding = padd;

            SetTitle(Language.MenuAbonos_Titulo);
            MessagingCenter.Unsubscribe<object>(this, "Abono");
        }
    }
}

/*
 * Lists invoices through FacturasViewModel, lets the user ask for one to be resent, and lets them
 * request a new one from the purchase history. Each slow view-model call runs behind a LoadingPage
 * popup that is pushed before the call and popped after it. Tapping an invoice asks for
 * confirmation, calls ReenviarFactura and reports the outcome. An incorrect token, whether from
 * loading or from resending, signs the user out. The "Facturas" message refreshes the table while
 * HistoricoCompras is open.
 */
using System;
using Pegasus.Griffin.Controls;
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Models.ResponseModels;
using Pegasus.Griffin.ViewModels;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace Pegasus.Griffin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuFacturas : ToolbarPage
    {
        FacturasViewModel ViewModel = new FacturasViewModel();
        double lowPadding;

        /// <summary>
        /// On failure the page alerts, signs out on an incorrect token and then leaves. On success
        /// the view model becomes the BindingContext before InitializeComponent, so the XAML
        /// bindings find it when they are built.
        /// </summary>
        protected override async void InicializarFormulario()
        {
            await PopupNavigation.Instance.PushAsync(new LoadingPage(""), true);
            ViewModelMessage result = await ViewModel.InicializarDatos();
            if (result.Success == false)
            {
                await DisplayAlert(Recursos.Language.ERROR, result.Message, Recursos.Language.Aceptar);
                if (result.Code == ResponseResults.TOKEN_INCORRECT)
                {
                    await CerrarSesion();
                }
                await Navigation.PopAsync();
            }
            else
            {
                BindingContext = ViewModel;
                InitializeComponent();

                // lowPadding holds the bottom safe-area inset that OnAppearing takes out of the
                // page padding.
                BoxPadding.HeightRequest = lowPadding;
                FacturasView.ItemsSource = ViewModel.Facturas;
            FacturasView.ItemTapped += FacturaItemTapped;
            }
            await PopupNavigation.Instance.PopAsync(true);
        }

        /// <summary>
        /// The selection is cleared before the dialog and again at the end, so tapping the same row
        /// later raises the event again.
        /// </summary>
        async void FacturaItemTapped(object sender, EventArgs e)
        {
            var selectedItem = FacturasView.SelectedItem;
            if (selectedItem is Factura factura)
            {
                FacturasView.SelectedItem = null;
                if (await DisplayAlert(Recursos.Language.Atencion, string.Format(Recursos.Language.Mensaje_ReenviarFactura, factura.NumeroFactura), Recursos.Language.Si, Recursos.Language.No))
                {
                    await PopupNavigation.Instance.PushAsync(new LoadingPage(""), true);
                    //Reenviamos la factura.
                    ViewModelMessage reenvioResult = await ViewModel.ReenviarFactura(factura.FacturaId);
                    await PopupNavigation.Instance.PopAsync(true);
                    if (reenvioResult.Success)
                    {
                        //Se ha reenviado la factura correctamente.
                        await DisplayAlert(Recursos.Language.Informacion, Recursos.Language.Mensaje_FacturaPedida, Recursos.Language.Aceptar);
                    }
                    else
                    {
                        await DisplayAlert(Recursos.Language.ERROR, reenvioResult.Message, Recursos.Language.Aceptar);
                        if (reenvioResult.Code == ResponseResults.TOKEN_INCORRECT)
                        {
                            await CerrarSesion();
                        }
                    }
                }
            }
            FacturasView.SelectedItem = null;
        }


        /// <summary>
        /// The history page is pushed without waiting for it, and the subscription is added after
        /// the push is started.
        /// </summary>
        void SolicitarFactura(object sender, EventArgs e)
        {
            Navigation.PushAsync(new HistoricoCompras());
            MessagingCenter.Subscribe<Object>(this, "Facturas", OnFacturasChanged);
        }

        /// <summary>
        /// Unsubscribing after the first refresh means the subscription handles a single message.
        /// </summary>
        protected async void OnFacturasChanged(Object s)
        {
            await ViewModel.ActualizarTabla();
            MessagingCenter.Unsubscribe<Object>(this, "Facturas");
        }

        protected async void PaginaSiguiente(object sender, EventArgs e){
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
            // Only the bottom inset is moved to BoxPadding. For example, with a bottom inset of
            // 34, the page gets 0 at the bottom and lowPadding keeps 34.
            Thickness safePadding = On<Xamarin.Forms.PlatformConfiguration.iOS>().SafeAreaInsets();
            lowPadding = safePadding.Bottom;
            safePadding.Bottom = 0;
            Padding = safePadding;
            SetTitle(Recursos.Language.MenuFacturas_Titulo);
            
            // When the page shows again, any subscription left by SolicitarFactura is dropped.
            MessagingCenter.Unsubscribe<Object>(this, "Facturas");
        }
    }
}

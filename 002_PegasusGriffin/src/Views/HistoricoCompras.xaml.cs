/*
 * Shows a paged list of purchases, lets the user tap purchases to mark them, and requests an
 * invoice for the marked ones. InicializarFormulario loads data through the shared view model
 * behind a loading popup. On failure it shows the error, closes the session when the token is
 * rejected, and leaves the page. On success it binds the list and hooks up tapping. The search,
 * paging and invoice handlers each wrap one view model call in the same loading popup.
 */
using Pegasus.Griffin.Controls;
using Pegasus.Griffin.Recursos;
using Pegasus.Griffin.ViewModels;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pegasus.Griffin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HistoricoCompras : ToolbarPage
    {
        /// <summary>
        /// Created with the page and shared by every handler, so the purchase list, the marked
        /// purchases and the header all live here.
        /// </summary>
        HistoricoComprasViewModel ViewModel = new HistoricoComprasViewModel();
        public HistoricoCompras()
        {
        }
        protected async override void InicializarFormulario()
        {
            await PopupNavigation.Instance.PushAsync(new LoadingPage(""), true);
            //Inicializamos los datos
            var result = await ViewModel.InicializarDatos();
            if (result.Success == false)
            {
                await DisplayAlert(Language.ERROR, result.Message, Language.Aceptar);
                //Comprobamos si se ha caducado el token
                if (result.Code == Models.ResponseModels.ResponseResults.TOKEN_INCORRECT)
                {
                    await CerrarSesion();
                }
                // The page is popped even after CerrarSesion, so a failed load never leaves an
                // empty page open.
                await Navigation.PopAsync();
            }
            else
            {
                // BindingContext is set before InitializeComponent so XAML bindings resolve
                // against the view model as they load, and MovementsView exists only after
                // InitializeComponent, which the lines below need.
                BindingContext = ViewModel; InitializeComponent();
                //Configuramos la cabecera
                ViewModel.ConfigurarCabecera(Language.Historico_SubtituloFactura, Constantes.ICONO_FACTURA);
                //Añadimos el binding del listado de compras
                this.MovementsView.ItemsSource = ViewModel.Compras;
                //Implementamos el evento de selección
                this.MovementsView.ItemTapped += TransitoSelected;
            }
            // Reached from both branches, so the loading popup is removed whether the load
            // succeeded or not.
            await PopupNavigation.Instance.PopAsync();
        }
        protected async void BuscarCompras(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PushAsync(new LoadingPage(""), true);
            //Buscamos las compras por fecha
            await ViewModel.BuscarCompras();
            await PopupNavigation.Instance.PopAsync();
        }
        protected async void PaginaSiguiente(object sender, System.EventArgs e)
        {
            await PopupNavigation.Instance.PushAsync(new LoadingPage(""), true);
            //Pasamos a la página siguiente
            await ViewModel.PaginaSiguiente();
            await PopupNavigation.Instance.PopAsync();
        }
        protected async void PaginaAnterior(object sender, System.EventArgs e)
        {
            await PopupNavigation.Instance.PushAsync(new LoadingPage(""), true);
            //Pasamos a la página anterior
            await ViewModel.PaginaAnterior();
            await PopupNavigation.Instance.PopAsync();
        }

        /// <summary>
        /// Marked purchases are tracked in ViewModel.ComprasSeleccionadas, not in the list's
        /// selection, which is cleared right away so no row stays highlighted.
        /// </summary>
        protected void TransitoSelected(object sender, EventArgs e)
        {
            //Comprobamos si se ha seleccionado alguna compra
            var Viaje = this.MovementsView.SelectedItem as Compra;
            if (Viaje != null)
            {
                //Deseleccionamos el elemento
                this.MovementsView.SelectedItem = null;
                ViewModel.SeleccionarCompra(Viaje.Id, Viaje.Tipo);
                //Obtenemos el número de elementos seleccionados
                var NumSelected = ViewModel.ComprasSeleccionadas.Count;
                // The header shows the count of marked purchases, e.g. with 3 marked it reads the
                // subtitle followed by " (3)"; at zero the plain subtitle returns.
                if (NumSelected > 0)
                {
                    ViewModel.CambiarCabecera(Language.Historico_SubtituloFactura + " (" + NumSelected.ToString() + ")");
                }
                else
                {
                    ViewModel.CambiarCabecera(Language.Historico_SubtituloFactura);
                }
            }
        }
        protected async void PedirFactura(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PushAsync(new LoadingPage(""), true);
            var result = await ViewModel.PedirFactura();
            // The loading popup is removed before either alert is shown.
            await PopupNavigation.Instance.PopAsync();
            if (result.Success == true)
            {
                await DisplayAlert(Language.Informacion, Language.Mensaje_FacturaPedida, Language.Aceptar);
                // Notifies any subscriber to the "Facturas" message, with this page as sender,
                // before leaving the page.
                MessagingCenter.Send<object>(this, "Facturas");
                await Navigation.PopAsync();
            }
            else
            {
                await DisplayAlert(Language.ERROR, result.Message, Language.Aceptar);
                //Comprobamos si se ha caducado el token
                if (result.Code == Models.ResponseModels.ResponseResults.TOKEN_INCORRECT)
                {
                    await CerrarSesion();
                }
            }
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            SetTitle(Language.Historico_TituloFactura);
            // Reapplies the plain subtitle each time the page appears, which replaces any count
            // the header was showing.
            if (ViewModel != null)
            ViewModel.ConfigurarCabecera(Language.Historico_SubtituloFactura, Constantes.ICONO_FACTURA);
        }
    }
}

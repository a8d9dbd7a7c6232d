/*
 * Billing-data page that loads data through FacturacionViewModel behind a loading popup, then
 * fills three cascading pickers (country, province, town) and saves changes. On a failed load it
 * shows the message, ends the session if the token was rejected, and leaves the page. The
 * InitializingLists flag, shared by both selection handlers, lets the first province selection
 * made while saved data is restored keep the stored province and city instead of resetting them. A
 * successful save stores a persistent "TieneFacturacion" flag before leaving the page.
 */
using System;
using Pegasus.Griffin.Controls;
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Models.ResponseModels;
using Pegasus.Griffin.Recursos;
using Pegasus.Griffin.ViewModels;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Pegasus.Griffin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DatosFacturacion : ToolbarPage
    {
        private FacturacionViewModel ViewModel = new FacturacionViewModel();
        /// <summary>
        /// Stays true until a valid province is first selected, or until initialization finds no
        /// saved province; while true, the handlers keep the existing province and city.
        /// </summary>
        private bool InitializingLists = true;
        protected override async void InicializarFormulario()
        {
            await PopupNavigation.Instance.PushAsync(new LoadingPage(""), true);
            var resultado = await ViewModel.InicializarDatos();
            if (!resultado.Success)
            {
                await DisplayAlert(Language.ERROR, resultado.Message, Language.Aceptar);
                if (resultado.Code == ResponseResults.TOKEN_INCORRECT)
                {
                    await CerrarSesion();
                }
                await Navigation.PopAsync();
            }
            else
            {
                BindingContext = ViewModel;
                // Components are built only after a successful load, so the pickers used below
                // exist only on this branch.
                InitializeComponent();
                // With no saved province, no initial province selection will clear the flag, so it
                // is cleared here.
                if (ViewModel.FacturacionRequest.Provincia <= 0)
                {
                    InitializingLists = false;
                }
                PaisPicker.ItemsSource = ViewModel.NombresPaises;
                ProvinciaPicker.IsEnabled = true;
                ProvinciaPicker.ItemsSource = ViewModel.NombresProvincias;
                PuebloPicker.IsEnabled = true;
                PuebloPicker.ItemsSource = ViewModel.NombresCiudades;
                // The handlers are attached before InicializarListas, so any selection it causes
                // is handled while InitializingLists is still true.
                ProvinciaPicker.SelectedIndexChanged += ProvinciaSelected;
                PaisPicker.SelectedIndexChanged += PaisSelected;
                await ViewModel.InicializarListas();
                // -1 means no selection, so each dependent picker is enabled only when its parent
                // has a value.
                ProvinciaPicker.IsEnabled = ViewModel.PaisFacturacion > -1;
                PuebloPicker.IsEnabled = ViewModel.ProvinciaFacturacion > -1;
                ViewModel.ConfigurarCabecera(Language.Facturacion_Subtitulo, "\uF570", null);
            }
            // The popup is closed on both branches.
            await PopupNavigation.Instance.PopAsync(true);
        }

        private async void PaisSelected(object sender, EventArgs e)
        {
            PaisPicker.IsEnabled = true;
            ProvinciaPicker.IsEnabled = true;
            PuebloPicker.IsEnabled = false;
            // After initialization, a new country invalidates the province and city, so both reset
            // to -1 before the lists reload.
            if (!InitializingLists)
            {
                ViewModel.ProvinciaFacturacion = -1;
                ViewModel.CiudadFacturacion = -1;
            }
            var resultado = await ViewModel.ActualizarListas();
            // Unlike initialization, this path shows a generic server error and does not check for
            // a rejected token.
            if (!resultado.Success)
            {
                await DisplayAlert(Language.ERROR, Language.ERROR_Servidor, Language.Aceptar);
                await Navigation.PopAsync();
            }
        }
        private async void ProvinciaSelected(object sender, EventArgs e)
        {
            // A cleared province (-1, e.g. after a country change) is ignored. With saved province
            // 5, the first event keeps the city and only clears the flag; a later change to 7
            // resets the city and reloads the towns.
            if (ViewModel.ProvinciaFacturacion > -1)
            {
                if (!InitializingLists)
                {
                    ViewModel.CiudadFacturacion = -1;
                    ProvinciaPicker.IsEnabled = true;
                    await ViewModel.ActualizarCiudades();
                }
                else
                {
                    InitializingLists = false;
                }
                PuebloPicker.IsEnabled = true;
            }
        }
        
        private async void GuardarBtnClicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PushAsync(new LoadingPage(""), true);
            ViewModelMessage resultado = await ViewModel.GuardarDatosFacturacion();
            // The popup is closed before any alert so the message is not hidden behind it.
            await PopupNavigation.Instance.PopAsync(true);
            if (resultado.Success)
            {
                await DisplayAlert(Language.Informacion, Language.Mensaje_FacturacionActualizado, Language.Aceptar);
                // The flag is written and committed before leaving the page.
                VariablesPersistentes.EscribirBooleano("TieneFacturacion", true);
                await VariablesPersistentes.GuardarCambios();
                await Navigation.PopAsync();
            }
            else
            {
                await DisplayAlert(Language.ERROR, resultado.Message, Language.Aceptar);
                if (resultado.Code == ResponseResults.TOKEN_INCORRECT)
                {
                    await CerrarSesion();
                }
            }
        }
        /// <summary>
        /// The title and header are reapplied every time the page appears, not just on first load.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            SetTitle(Language.Facturacion_Titulo);
            if (ViewModel != null)
            {
                ViewModel.ConfigurarCabecera(Language.Facturacion_Subtitulo, "\uF570", null);
            }
        }
    }
}

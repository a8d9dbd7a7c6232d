/*
 * Loads data for a QR code page through its view model and lets the user page through it. A
 * loading popup covers initialization. On failure the page shows the error, signs out if the token
 * was rejected, and closes itself. On success it binds the view model, builds the XAML, sets the
 * header and raises screen brightness.
 */
using Pegasus.Griffin.Controls;
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Recursos;
using Pegasus.Griffin.ViewModels;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pegasus.Griffin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CodigosQR : ToolbarPage
    {
        /// <summary>
        /// Shared by initialization, the paging handlers and OnAppearing.
        /// </summary>
        private QrViewModel ViewModel = new QrViewModel();

        protected async override void InicializarFormulario()
        {
            await PopupNavigation.Instance.PushAsync(new LoadingPage(""), true);
            ViewModelMessage result = await ViewModel.InicializarDatos();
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
                // The XAML is built only after a successful load, with the binding context already
                // set.
                BindingContext = ViewModel;
                InitializeComponent();
                ViewModel.ConfigurarCabecera(Language.QR_Subtitulo, "\uF029", null);
            }
            // Runs on both paths, so the loading popup is dismissed even after a failed page has
            // been popped.
            await PopupNavigation.Instance.PopAsync(true);
            // 1f is full brightness.
            if (result.Success) DependencyService.Get<IBrightnessService>().SetBrightness(1f);
        }
        /// <summary>
        /// Paging handlers pass straight through to the view model.
        /// </summary>
        protected void PaginaSiguiente(object sender, EventArgs e) => ViewModel.PaginaSiguiente();
        protected void PaginaAnterior(object sender, EventArgs e) => ViewModel.PaginaAnterior();

        protected override void OnAppearing()
        {
            base.OnAppearing();
            SetTitle(Language.QR_Titulo);
            if (ViewModel != null)
            {
                // The header is applied again on every appearance, not only at initialization.
                ViewModel.ConfigurarCabecera(Language.QR_Subtitulo, "\uF029", null);
            }
        }
    }
}

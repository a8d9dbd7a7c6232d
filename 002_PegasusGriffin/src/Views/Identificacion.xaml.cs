/*
 * Drives a sign-in screen: on construction it shows a loading popup, has the view model load
 * initial data, and only then binds the view model and builds the XAML layout, closing the popup
 * either way. Taps open registration, password recovery, the language popup and stored QR codes.
 * The sign-in button runs the view model's login behind a loading popup and, depending on the
 * result code, replaces the whole navigation stack with the main menu, the password change page or
 * the customer data page. A failure marked as an outdated version opens the platform's app store;
 * other failures show an error alert.
 */
using Newtonsoft.Json.Linq;
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Models.ResponseModels;
using Pegasus.Griffin.Recursos;
using Pegasus.Griffin.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Pegasus.Griffin.Controls;
using Rg.Plugins.Popup.Services;

namespace Pegasus.Griffin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Identificacion : ContentPage
    {
        /// <summary>
        /// One instance serves loading, binding and sign-in, so the ContrasenaCliente it holds
        /// after IniciarSesion is what the password change page receives.
        /// </summary>
        private InicioSesionViewModel ViewModel = new InicioSesionViewModel();

        public Identificacion()
        {
            // The method is async void, so the constructor returns before loading finishes.
            InicializarFormulario();
        }

        private async void InicializarFormulario()
        {
            await PopupNavigation.Instance.PushAsync(new MainLoadingPage(), true);
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);

            ViewModelMessage result = await ViewModel.InicializarDatos();

            if (!result.Success)
            {
                await DisplayAlert(Language.ERROR, result.Message, Language.Aceptar);
            }
            else
            {
                this.BindingContext = ViewModel;
                // When InicializarDatos fails this is never reached, so the page keeps no XAML
                // content or bindings.
                this.InitializeComponent();
            }               

            // Pops the popup pushed at the start, on both the failure and success paths.
            await PopupNavigation.Instance.PopAsync(true);
        }     

        private void RegistroTapped(object sender, EventArgs e)
        {
            Navigation.PushAsync( new Registro() );
        }

        private void OlvidarTapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new RecuperarContrasena());
        }

        private void GoBack(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        private async void OnLanguageButtonPressed(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PushAsync(new CambioIdioma(), true);
        }

        private async void QRTapped(object sender, EventArgs e)
        {
            // The QR page opens only when the persisted key QR0 exists; otherwise the no-QR error
            // is shown.
            if (VariablesPersistentes.Existe("QR0")) await Navigation.PushAsync(new CodigosQR());
            else await DisplayAlert(Language.ERROR, Language.ERROR_SinQR, Language.Aceptar);
        }

        private async void AccederBtnClicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PushAsync(new LoadingPage(""), true);
            ViewModelMessage result = await this.ViewModel.IniciarSesion();
            // The loading popup is removed before any alert or navigation, in every outcome.
            await PopupNavigation.Instance.PopAsync(true);

            if (result.Success)
            {
                switch (result.Code)
                {
                    case ResponseResults.SUCCESS:
                        // Inserting below the current root and popping to root leaves the new page
                        // alone: [Identificacion] becomes [MenuPrincipal, Identificacion], then
                        // [MenuPrincipal], so back cannot return here.
                        Navigation.InsertPageBefore(new MenuPrincipal(), Navigation.NavigationStack[0]);
                        await Navigation.PopToRootAsync();
                        break;
                    case ResponseResults.MUST_CHANGE_PASSWORD:
                        Navigation.InsertPageBefore(new CambiarContrasena(ViewModel.ContrasenaCliente), Navigation.NavigationStack[0]);
                        await Navigation.PopToRootAsync();
                        break;
                    case ResponseResults.MUST_UPDATE_DATA:
                        Navigation.InsertPageBefore(new DatosCliente(true), Navigation.NavigationStack[0]);
                        await Navigation.PopToRootAsync();
                        break;
                    // Handled like MUST_CHANGE_PASSWORD; a successful result with any other code
                    // leaves the user on this page.
                    case ResponseResults.MUST_CHANGE_EVERYTHING:
                        Navigation.InsertPageBefore(new CambiarContrasena(ViewModel.ContrasenaCliente), Navigation.NavigationStack[0]);
                        await Navigation.PopToRootAsync();
                        break;
                    default:
                        break;
                }
            }
            else
            {
                if (result.Code == ResponseResults.VERSION_UNUPDATED)
                {
                    await DisplayAlert(Language.Informacion, result.Message, Language.Aceptar);
                    // A platform value of "AND" selects the Android store URL; any other value
                    // selects the iOS one.
                    await Launcher.OpenAsync(new Uri(Utils.ObtenerPlataforma() == "AND" ? ModGlobal.AndroidStoreURL : ModGlobal.iOSStoreURL));
                }
                else
                {
                    await DisplayAlert(Language.ERROR, result.Message, Language.Aceptar);
                }
            }            
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Each time the page appears, brightness is reset through whatever implementation is
            // registered for IBrightnessService.
            DependencyService.Get<IBrightnessService>().ResetBrightness();
        }
    }
}

/*
 * Shows a server-hosted card-creation web page once the session token is confirmed.
 * InicializarFormulario shows a loading popup, binds the view model, sets the header and checks
 * the token. On success it builds the form and points the web view at a URL carrying the token and
 * client id. On failure it alerts, logs out only for an incorrect token, and leaves the page.
 * OnAppearing reapplies the title and header.
 */
using System;
using System.Threading.Tasks;
using Pegasus.Griffin.Controls;
using Pegasus.Griffin.Models.ResponseModels;
using Pegasus.Griffin.Recursos;
using Pegasus.Griffin.ViewModels;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pegasus.Griffin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CrearTarjetaHpp : ToolbarPage
    {
        /// <summary>
        /// When true and the token check passes, an information message with the formatted
        /// card-validation amount follows loading.
        /// </summary>
        readonly bool tutorial;
        private CrearTarjeta3DSViewModel ViewModel = new CrearTarjeta3DSViewModel();

        public CrearTarjetaHpp(bool tutorial = false)
        {
            this.tutorial = tutorial;
        }

        protected async override void InicializarFormulario()
        {
            // Both branches below pop this popup once.
            await PopupNavigation.Instance.PushAsync(new LoadingPage(""));
            BindingContext = ViewModel;

            ViewModel.ConfigurarCabecera(Language.Tarjetas_Subtitulo, "\uF09D");
            var response = await ViewModel.ComprobarToken();

            if (!response.Success)
            {
                await DisplayAlert(Language.ERROR, response.Message, Language.Aceptar);
                // Other failure codes keep the session and only navigate back.
                if (response.Code == ResponseResults.TOKEN_INCORRECT)
                {
                    await CerrarSesion();
                }
                await PopupNavigation.Instance.PopAsync();
                await Navigation.PopAsync();
            }
            else
            {
                // The XAML, including MainWebView, is built only after a successful token check.
                InitializeComponent();
                MainWebView.Source = $"{ModGlobal.PaisActual.ConnectionString}ClientV2/CreateCardHpp?tokenId={ModGlobal.Token}&clientId={ModGlobal.ClientId}";
                // A fixed four-second wait before hiding the popup, not tied to the web view
                // finishing its load.
                await Task.Delay(4000);
                await PopupNavigation.Instance.PopAsync();
            }

            if (tutorial && response.Success)
            {
                await DisplayAlert(Language.Informacion, String.Format(Language.Mensaje_TutorialTarjetas2, ModGlobal.PaisActual.FormatearImporte(ModGlobal.PaisActual.ImporteValidacionTarjeta)), Language.Aceptar);
            }
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();

            this.SetTitle(Language.Tarjetas_Titulo);
            if (ViewModel != null)
            {
                // Reapplies the header each time the page appears.
                ViewModel.ConfigurarCabecera(Language.Tarjetas_Subtitulo, "\uF09D");
            }
        }
    }
}

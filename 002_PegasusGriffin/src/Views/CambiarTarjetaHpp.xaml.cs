/*
 * Shows an edit page for one stored card inside a WebView, using the card id given to the
 * constructor. Initialization shows a loading popup, binds the view model and checks the session
 * token before building any controls. With a valid token, the XAML is loaded and the WebView is
 * pointed at a URL carrying the token, client and card ids. Otherwise the error is shown and the
 * page navigates back.
 */
using Pegasus.Griffin.Controls;
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Models.ResponseModels;
using Pegasus.Griffin.Recursos;
using Pegasus.Griffin.ViewModels;
using Rg.Plugins.Popup.Services;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pegasus.Griffin.Views
{
    /// <summary>
    /// Página de edición de tarjeta de crédito via HPP (Hosted Payment Page).
    /// Carga el portal de pagos en un WebView con la tarjeta existente.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CambiarTarjetaHpp : ToolbarPage
    {
        /// <summary>
        /// Kept until initialization, where it becomes the cardId query parameter.
        /// </summary>
        private readonly long cardId;

        private CrearTarjeta3DSViewModel ViewModel = new CrearTarjeta3DSViewModel();

        public CambiarTarjetaHpp(long tarjetaId)
        {
            cardId = tarjetaId;
        }

        protected override async void InicializarFormulario()
        {
            await PopupNavigation.Instance.PushAsync(new LoadingPage(""), true);

            BindingContext = ViewModel;

            ViewModel.ConfigurarCabecera(Language.Tarjetas_Subtitulo, "\uF09D", null);

            ViewModelMessage mCheck = await ViewModel.ComprobarToken();

            if (!mCheck.Success)
            {
                await DisplayAlert(Language.ERROR, mCheck.Message, Language.Aceptar);

                // Only a rejected token ends the session; other failures just leave the page.
                if (mCheck.Code == ResponseResults.TOKEN_INCORRECT)
                {
                    await CerrarSesion();
                }

                await Navigation.PopAsync();
                await PopupNavigation.Instance.PopAsync(true);
                await Navigation.PopAsync();
            }
            else
            {
                // Controls are built only after the token check passes, so MainWebView does not
                // exist in the failure branch.
                InitializeComponent();

                MainWebView.Source =
                    $"{ModGlobal.PaisActual.ConnectionString}ClientV2/EditCardHpp" +
                    $"?tokenId={ModGlobal.Token}" +
                    $"&clientId={ModGlobal.ClientId}" +
                    $"&cardId={cardId}";

                // The popup closes after a fixed four seconds, whether or not the WebView has
                // finished loading.
                await Task.Delay(4000);
                await PopupNavigation.Instance.PopAsync(true);
            }
        }

        #region Override OnAppearing

        protected override void OnAppearing()
        {
            base.OnAppearing();

            SetTitle(Language.Tarjetas_Titulo);

            if (ViewModel != null)
            {
                ViewModel.ConfigurarCabecera(Language.Tarjetas_Subtitulo, "\uF09D", null);
            }
        }

        #endregion
    }
}

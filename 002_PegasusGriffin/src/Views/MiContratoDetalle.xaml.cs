/*
 * Shows one contract's details and lets the user change the date of a multi-entry contract. The
 * constructor stores the contract, subtitle and header icon. InicializarFormulario then loads data
 * behind a loading popup and builds the XAML only if loading succeeds. The edit handler runs two
 * view-model steps, with an optional confirmation between them. On success it sends a "Bono"
 * message and closes the page.
 */
using Pegasus.Griffin.Controls;
using Pegasus.Griffin.Models;
using Pegasus.Griffin.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;
using Pegasus.Griffin.Models.ResponseModels;

namespace Pegasus.Griffin.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MiContratoDetalle : ToolbarPage
	{
        readonly MiContratoDetalleViewModel ViewModel = new MiContratoDetalleViewModel();
        /// <summary>
        /// Starts true so the wait loop in InicializarFormulario holds until the constructor body
        /// clears it. Field initializers run before the base constructor and the body runs after
        /// it.
        /// </summary>
        readonly bool SemaforoRojo = true;
        readonly string SubTitulo = "";
        readonly string Icono = "";

        public MiContratoDetalle(Contrato contrato, string subTitulo)
		{
			ViewModel.ContratoActual = contrato;
            SubTitulo = subTitulo;
            SemaforoRojo = false;
            // Picks one of two glyphs for the header: one for the multi-entry contract type, the
            // other for any other type.
            Icono = (contrato.Tipo.TipoContratoId == Constantes.TipoContratoMultientrada ? "\uF073" : "\uF328");
        }

        protected override async void InicializarFormulario()
        {
            await PopupNavigation.Instance.PushAsync(new LoadingPage(""));
            // Polls every 10 ms so ContratoActual, SubTitulo and Icono are set before data loads,
            // even if the base class calls this override during construction.
            while (SemaforoRojo) { await Task.Delay(10); }
            ViewModelMessage viewModelMessage = await this.ViewModel.InicializarDatos();
            if (!viewModelMessage.Success)
            {
                await DisplayAlert(Recursos.Language.ERROR, viewModelMessage.Message, Recursos.Language.Aceptar);
                // A token error ends the session before the page is popped; the page is popped on
                // any failure.
                if(viewModelMessage.Code == ResponseResults.TOKEN_INCORRECT) { await CerrarSesion(); }
                await Navigation.PopAsync();
            }
            else
            {
                // Binding and InitializeComponent happen only after a successful load, so on the
                // failure path the XAML controls are never created.
                BindingContext = ViewModel;
                InitializeComponent();
                this.ViewModel.ConfigurarCabecera(SubTitulo, Icono, null);
                SetTitle(Recursos.Language.MenuBonos_Historico);
            }
            // Closes the loading popup pushed at the start, on both branches.
            await PopupNavigation.Instance.PopAsync(true);
        }

        private async void VerAparcamientos(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PushAsync(new PopupListaAparcamientos(this.ViewModel.Aparcamientos));
        }

        private async void EditarBtnClicked(object sender, EventArgs e)
        {
            // Blocks repeated taps while both steps run; it is re-enabled at the end on every
            // path.
            this.EditarBtn.IsEnabled = false;
            LoadingPage loadingScreen = new LoadingPage(Recursos.Language.Contrato_ComprarInfo1);
            await PopupNavigation.Instance.PushAsync(loadingScreen);
            // On failure, an error is shown and nothing proceeds. If it succeeds with a message,
            // that message becomes a yes/no question. If it succeeds with an empty message, it
            // proceeds directly.
            ViewModelMessage result = await this.ViewModel.EditarFechaMultientradaPaso1();
            bool canBuy = false;
            if (!result.Success)
            {
                await DisplayAlert(Recursos.Language.ERROR, result.Message, Recursos.Language.Aceptar);
            }
            else if (!string.IsNullOrEmpty(result.Message))
            {
                canBuy = await DisplayAlert(Recursos.Language.Atencion, result.Message, Recursos.Language.Si, Recursos.Language.No);
            }
            else
            {
                canBuy = true;
            }
            if (canBuy)
            {
                // The same popup stays open with new text for step two and is closed before any
                // alert.
                loadingScreen.UpdateMessage(Recursos.Language.Contrato_EditarInfo);
                result = await this.ViewModel.EditarFechaMultientradaPaso2();
                await PopupNavigation.Instance.PopAsync(true);
                if (result.Success)
                {
                    await DisplayAlert(Recursos.Language.Informacion, Recursos.Language.Mensaje_MultientradaCambiado, Recursos.Language.Aceptar);
                    // Notifies subscribers of "Bono" so they can refresh, then leaves the page.
                    MessagingCenter.Send<object>(this, "Bono");
                    await Navigation.PopAsync();
                }
                else
                {
                    await DisplayAlert(Recursos.Language.ERROR, result.Message, Recursos.Language.Aceptar);
                    if (result.Code == ResponseResults.TOKEN_INCORRECT) { await CerrarSesion(); }
                }
            }
            else { await PopupNavigation.Instance.PopAsync(true); }
            EditarBtn.IsEnabled = true;
        }

        private void MostrarBtnClicked(object sender, EventArgs e)
        {
            // Reveals the editing section through the binding and hides the button that opened it.
            this.ViewModel.MostrarEditarMultientrada = true;
            this.MostrarBtn.IsVisible = false;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Re-applies the title and header each time the page is shown again, such as after
            // returning from another page.
            SetTitle(Recursos.Language.MenuBonos_Historico);
            if (this.ViewModel != null)
            {
                this.ViewModel.ConfigurarCabecera(SubTitulo, Icono, null);
            }
        }
    }
}

/*
 * Shows a password-change form, forced when the constructor receives a non-empty old password. The
 * constructor stores that password and the persisted "PrimeraVez" flag, then opens a gate that
 * InicializarFormulario waits on before it loads the view model, builds the XAML and locks the
 * form in forced mode. Saving shows a loading popup around the view-model call, then on success
 * clears the persisted "Recuperacion" flag and navigates onward.
 */
using Pegasus.Griffin.Controls;
using Pegasus.Griffin.Models.ResponseModels;
using Pegasus.Griffin.ViewModels;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pegasus.Griffin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CambiarContrasena : ToolbarPage
    {
        private CambiarContrasenaViewModel ViewModel = new CambiarContrasenaViewModel();

        private string contraAntigua;
        private bool primeraVez;
        /// <summary>
        /// Starts closed so InicializarFormulario cannot read contraAntigua or primeraVez until the
        /// constructor body has assigned them.
        /// </summary>
        private bool semaforoCerrado = true;

        public CambiarContrasena(string oldPass = "")
        {
            // Null or empty oldPass leaves the change optional.
            ViewModel.MandatoryChange = !String.IsNullOrEmpty(oldPass);
            contraAntigua = oldPass;
            primeraVez = VariablesPersistentes.LeerBooleano("PrimeraVez");
            semaforoCerrado = false;
        }

        protected override async void InicializarFormulario()
        {
            // Polls every 10 ms until the constructor opens the gate.
            while (semaforoCerrado)
            {
                await System.Threading.Tasks.Task.Delay(10);
            }
            await ViewModel.InicializarDatos();
            BindingContext = ViewModel;
            // Named controls such as OldPassEntry exist only after this call, so the forced-mode
            // setup must come after it.
            InitializeComponent();
            if (ViewModel.MandatoryChange)
            {
                // In forced mode the old password is prefilled and locked, and the back button is
                // hidden so the page cannot be left unchanged.
                OldPassEntry.IsEnabled = false;
                OldPassInfo.IsVisible = true;
                ViewModel.ContrasenaAntigua = contraAntigua;
                this.HideBackButton();
            }

            ViewModel.ConfigurarCabecera(Recursos.Language.Contrasena_Subtitulo, "\uF007", null);
        }

        private async void GuardarBtnClicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PushAsync(new LoadingPage(""), true);
            var response = await ViewModel.CambiarContrasena();
            await PopupNavigation.Instance.PopAsync(true);
            if (response.Success)
            {
                VariablesPersistentes.EscribirBooleano("Recuperacion", false);
                await VariablesPersistentes.GuardarCambios();
                await DisplayAlert(Recursos.Language.Informacion, Recursos.Language.Mensaje_ContrasenaActualizada, Recursos.Language.Aceptar);
                // Inserting a page before this one and then popping replaces this page with it:
                // first-time users go to DatosCliente, forced changes go to MenuPrincipal, and
                // otherwise the previous page is shown again.
                if (primeraVez)
                {
                    Navigation.InsertPageBefore(new DatosCliente(true), this);
                }
                else if (ViewModel.MandatoryChange)
                {
                    Navigation.InsertPageBefore(new MenuPrincipal(), this);
                }
                await Navigation.PopAsync();
            }
            else
            {
                await DisplayAlert(Recursos.Language.ERROR, response.Message, Recursos.Language.Aceptar);
                // A rejected token also ends the session before the page closes.
                if (response.Code == ResponseResults.TOKEN_INCORRECT)
                {
                    await CerrarSesion();
                }
                await Navigation.PopAsync();
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            SetTitle(Recursos.Language.Contrasena_Titulo);
            if (ViewModel != null) {
                ViewModel.ConfigurarCabecera(Recursos.Language.Contrasena_Subtitulo, "\uF007", null);
            }
        }
    }
}

/*
 * Shows an account menu whose billing, number-plate and exclusion options depend on a persisted
 * flag saying whether the client has registered cards. InicializarFormulario binds the view model
 * and loads the XAML. Both it and OnAppearing read the flag into the tarjeta field and toggle the
 * matching "Disabled" elements. The click handlers push sub-pages, and the gated ones check
 * tarjeta first. BajaClicked asks twice before calling ViewModel.Baja behind a loading popup. On
 * success it wipes the stored session and makes a new Principal page the navigation root.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Pegasus.Griffin.Recursos;
using Rg.Plugins.Popup.Services;
using Pegasus.Griffin.Controls;
using Pegasus.Griffin.ViewModels;

namespace Pegasus.Griffin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuMiCuenta : ToolbarPage
    {
        /// <summary>
        /// Cached copy of the persisted "TieneTarjetas" flag; the gated click handlers read this
        /// field rather than the stored value.
        /// </summary>
        bool tarjeta;

        protected override void InicializarFormulario()
        {
            // The binding context is assigned before InitializeComponent, so the XAML's bindings
            // resolve against ViewModel as the elements are created.
            BindingContext = ViewModel;
            InitializeComponent();
            HideUserButton();
            
            tarjeta = VariablesPersistentes.LeerBooleano("TieneTarjetas");
            if (tarjeta == false)
            {
                // The alert goes through the application's main page and is not awaited, so
                // initialization continues while it is shown.
                Xamarin.Forms.Application.Current.MainPage.DisplayAlert(Language.Atencion, Language.Mensaje_SinTarjeta, Language.Aceptar);
            }
            if (tarjeta == false)
            {
                // With no cards, these elements are made visible over the matching menu entries;
                // in the else branch they are hidden.
                FacturasDisabled.IsVisible = true;
                MatriculasDisabled.IsVisible = true;
                NotificacionesDisabled.IsVisible = true;
                ExcluirDisabled.IsVisible = true;
            }
            else
            {
                FacturasDisabled.IsVisible = false;
                MatriculasDisabled.IsVisible = false;
                NotificacionesDisabled.IsVisible = false;
                ExcluirDisabled.IsVisible = false;
            }
            // Whichever branch ran, the notifications element ends up visible;
            // NotificacionesClicked only shows a not-implemented message.
            NotificacionesDisabled.IsVisible = true;
        }

        public void UserClicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new DatosCliente(false));
        }

        public void FacturacionClicked(object sender, EventArgs e)
        {
            // When tarjeta is false the tap does nothing, leaving the visible "Disabled" element
            // as the only feedback.
            if (tarjeta)
            {
                Navigation.PushAsync(new DatosFacturacion());
            }
        }

        public void TarjetasClicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new MenuTarjetas(false));
        }

        public void MatriculasClicked(object sender, EventArgs e)
        {
            if (tarjeta)
            {
                Navigation.PushAsync(new MenuMatriculas(false));
            }
        }

        public void AjustesClicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new Ajustes());
        }

        public void NotificacionesClicked(object sender, EventArgs e)
        {
            DisplayAlert(Language.Informacion, Language.ERROR_NoImplementado, Language.Aceptar);
        }

        public void ExcluirClicked(object sender, EventArgs e)
        {
            if (tarjeta)
            {
                Navigation.PushAsync(new ExcluirAparcamientos());
            }
        }

        async void BajaClicked(object s, EventArgs e)
        {
            // Cancellation needs two separate confirmations, and answering No to either one stops
            // without contacting the server.
            bool answer = await DisplayAlert(Language.Atencion, Language.Mensaje_BajaConfirmar, Language.Si, Language.No);
            if (answer)
            {
                bool answer2 = await DisplayAlert(Language.Atencion, Language.Mensaje_BajaConfirmar2, Language.Si, Language.No);
                if (answer2)
                {
                    // The loading popup stays on screen while ViewModel.Baja runs and is removed
                    // once it returns.
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new Controls.LoadingPage(""), true);
                    var vmResult = await this.ViewModel.Baja();
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
                    if (vmResult.Success)
                    {
                        // These keys are reset so that the next start behaves as a fresh install
                        // with no session. The writes are only committed by GuardarCambios below.
                        VariablesPersistentes.EscribirBooleano("NoMostrarTutorial", false);
                        VariablesPersistentes.EscribirString("TokenCliente", "");
                        VariablesPersistentes.EscribirString("TokenCaducidad", "");
                        VariablesPersistentes.EscribirString("IdCliente", "");
                        VariablesPersistentes.EscribirBooleano("TieneTarjetas", false);
                        ModGlobal.Token = "";
                        ModGlobal.ClientId = -1;
                        await VariablesPersistentes.GuardarCambios();

                        await DisplayAlert(Language.Informacion, Language.Mensaje_Baja, Language.Aceptar);
                        // Principal is inserted beneath the current root, so PopToRootAsync ends
                        // with it as the only page and the account pages are discarded.
                        Navigation.InsertPageBefore(new Principal(), Navigation.NavigationStack[0]);
                        await Navigation.PopToRootAsync();
                    }
                    else
                    {
                        await DisplayAlert(Language.ERROR, vmResult.Message, Language.Aceptar);
                        // An incorrect-token result also closes the session before the page is
                        // popped.
                        if (vmResult.Code == Pegasus.Griffin.Models.ResponseModels.ResponseResults.TOKEN_INCORRECT)
                            await CerrarSesion();
                        await this.Navigation.PopAsync();
                    }
                }
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The iOS safe-area insets are applied as padding with the bottom inset zeroed, so
            // only the top and sides are padded.
            var safeInsets = this.On<iOS>().SafeAreaInsets();
            safeInsets.Bottom = 0;
            Padding = safeInsets;
            SetTitle(Language.MenuMiCuenta_Titulo);
            // The flag is read again on every appearance, so a card added on a pushed page such as
            // MenuTarjetas unlocks the options on return.
            tarjeta = VariablesPersistentes.LeerBooleano("TieneTarjetas");
            if (tarjeta == false)
            {
                FacturasDisabled.IsVisible = true;
                MatriculasDisabled.IsVisible = true;
                NotificacionesDisabled.IsVisible = true;
                ExcluirDisabled.IsVisible = true;
            }
            else
            {
                FacturasDisabled.IsVisible = false;
                MatriculasDisabled.IsVisible = false;
                NotificacionesDisabled.IsVisible = false;
                ExcluirDisabled.IsVisible = false;
            }
            NotificacionesDisabled.IsVisible = true;
        }
    }
}

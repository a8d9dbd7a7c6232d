/*
 * A popup side menu that opens text pages, the account menu, or a logout flow, depending on what
 * is tapped. The constructor shows the account and logout controls only when a client token is
 * stored. Each link handler disables the tapped label, pushes a page onto the navigation stack
 * beneath the popup, closes the popup, then re-enables the label. Logout clears the stored session
 * values and global state, saves them, and rebuilds the navigation stack with a new main page as
 * its root.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Pegasus.Griffin.ViewModels;
using Pegasus.Griffin.Recursos;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;

namespace Pegasus.Griffin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuLateral : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Assigned as the binding context before InitializeComponent runs, so XAML bindings find
        /// it when the controls are created.
        /// </summary>
        MenuViewModel ViewModel = new MenuViewModel();

        public MenuLateral()
		{
            BindingContext = ViewModel;
            InitializeComponent();

            // A missing or empty token both count as logged out.
            bool usuarioConectado = !string.IsNullOrEmpty(VariablesPersistentes.LeerString("TokenCliente"));

            // All three controls use the same flag, so each one is either enabled and visible or
            // disabled and hidden.
            CerrarSesionButton.IsEnabled = usuarioConectado;
            CerrarSesionButton.IsVisible = usuarioConectado;
            UserButton.IsEnabled = usuarioConectado;
            UserButton.IsVisible = usuarioConectado;
            UserIcon.IsEnabled = usuarioConectado;
            UserIcon.IsVisible = usuarioConectado;
        }

        protected async void ContactoClicked(object sender, EventArgs e)
        {
            // If the sender is not a Label, the handler does nothing.
            var myLabel = sender as Xamarin.Forms.Label;

            if (myLabel != null)
            {
                // The label is disabled while the awaits run, so a repeated tap is not handled
                // again.
                myLabel.IsEnabled = false;
                await Navigation.PushAsync(new MostrarFichero("Contacto", Language.Contacto_Titulo));
                // The popup closes only after the new page is pushed, so the page is already in
                // place behind it.
                await PopupNavigation.Instance.PopAsync(true);
                myLabel.IsEnabled = true;
            }
        }

        protected async void FAQClicked(object sender, EventArgs e)
        {
            var myLabel = sender as Xamarin.Forms.Label;

            if (myLabel != null)
            {
                myLabel.IsEnabled = false;
                await Navigation.PushAsync(new MostrarFichero("FAQ", Language.FAQ_Titulo));
                await PopupNavigation.Instance.PopAsync(true);
                myLabel.IsEnabled = true;
            }
        }

        protected async void TerminosClicked(object sender, EventArgs e)
        {
            var myLabel = sender as Xamarin.Forms.Label;

            if (myLabel != null)
            {
                myLabel.IsEnabled = false;
                await Navigation.PushAsync(new MostrarFichero("TerminosCondiciones", Language.Terminos_Titulo));
                await PopupNavigation.Instance.PopAsync(true);
                myLabel.IsEnabled = true;
            }
        }

        protected async void AbonadoClicked(object sender, EventArgs e)
        {
            var myLabel = sender as Xamarin.Forms.Label;

            if (myLabel != null)
            {
                myLabel.IsEnabled = false;
                await Navigation.PushAsync(new MostrarFichero("TextoAbonados", Language.TerminosAbonado_Titulo));
                await PopupNavigation.Instance.PopAsync(true);
                myLabel.IsEnabled = true;
            }
        }

        protected async void MultientradaClicked(object sender, EventArgs e)
        {
            var myLabel = sender as Xamarin.Forms.Label;

            if (myLabel != null)
            {
                myLabel.IsEnabled = false;
                await Navigation.PushAsync(new MostrarFichero("TextoMultientradas", Language.TerminosBono_Titulo));
                await PopupNavigation.Instance.PopAsync(true);
                myLabel.IsEnabled = true;
            }
        }    
        
        protected async void CargadorClicked(object sender, EventArgs e)
        {
            var myLabel = sender as Xamarin.Forms.Label;

            if (myLabel != null)
            {
                myLabel.IsEnabled = false;
                // This handler opens MostrarFicheroV2, while the other text links open
                // MostrarFichero.
                await Navigation.PushAsync(new MostrarFicheroV2("TextoCargadores", Language.TerminosCargas_Titulo));
                await PopupNavigation.Instance.PopAsync(true);
                myLabel.IsEnabled = true;
            }
        }

        protected async void UserClicked(object sender, EventArgs e)
        {
            var myLabel = sender as Xamarin.Forms.Label;

            if (myLabel != null)
            {
                myLabel.IsEnabled = false;
                // Clearing back to the root first leaves the account menu directly above the root
                // page. For example, the stack [Root, X, Y] becomes [Root, MenuMiCuenta].
                await Navigation.PopToRootAsync();
                await Navigation.PushAsync(new MenuMiCuenta());
                // Here the popup is closed only if one is still on the popup stack, whereas the
                // other handlers pop it unconditionally.
                if (PopupNavigation.Instance.PopupStack.Count > 0)
                {
                    await PopupNavigation.Instance.PopAsync(true);
                }
                myLabel.IsEnabled = true;
            }
        }

        public async void CerrarSesionClicked(object sender, EventArgs e)
        {
            // DisplayAlert returns true only when the "Si" button is chosen; otherwise nothing
            // changes.
            if (await DisplayAlert(Language.Atencion, Language.Mensaje_CerrarSesion, Language.Si, Language.No))
            {
                VariablesPersistentes.EscribirString("TokenCliente", "");
                VariablesPersistentes.EscribirString("TokenCaducidad", "");
                VariablesPersistentes.EscribirString("IdCliente", "");
                VariablesPersistentes.EscribirBooleano("TieneTarjetas", false);
                VariablesPersistentes.EscribirBooleano("TieneFacturacion", false);
                VariablesPersistentes.EscribirBooleano("PrimeraVez", false);
                ModGlobal.Token = "";
                ModGlobal.ClientId = -1;
                // The cleared values are saved together, after all of them have been written.
                await VariablesPersistentes.GuardarCambios();
                // The new Principal page is inserted below the current root, then PopToRootAsync
                // removes everything above it. For example, [A, B, C] becomes [Principal, A, B, C]
                // and then [Principal].
                Navigation.InsertPageBefore(new Principal(), Navigation.NavigationStack[0]);
                await Navigation.PopToRootAsync();
            }
        }
    }
}

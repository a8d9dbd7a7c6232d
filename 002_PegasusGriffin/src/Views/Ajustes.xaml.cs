/*
 * Shows a settings page whose view model loads data behind a loading popup, then binds the page
 * and fills a language picker. Choosing a language stores it on the view model and calls its
 * client language update. On a failed load the page shows the error, ends the session on a token
 * error, and leaves.
 */
using Pegasus.Griffin.Controls;
using Pegasus.Griffin.Recursos;
using Pegasus.Griffin.ViewModels;
using Plugin.PushNotification;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pegasus.Griffin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Ajustes : ToolbarPage
    {
        /// <summary>
        /// One view model instance is shared by initialization and the picker handler.
        /// </summary>
        AjustesViewModel ViewModel = new AjustesViewModel();

        protected override async void InicializarFormulario()
        {
            // The loading popup stays up until the final PopAsync, or until a failed load; an
            // exception before it leaves the popup open.
            await PopupNavigation.Instance.PushAsync(new LoadingPage(""));

            var result = await ViewModel.InicializarDatos();
            if (!result.Success)
            {
                // The loading popup is closed first so the alert is not hidden behind it.
                await PopupNavigation.Instance.PopAsync();
                await DisplayAlert(Language.ERROR, result.Message, Language.Aceptar);
                if (result.Code == Models.ResponseModels.ResponseResults.TOKEN_INCORRECT)
                    await CerrarSesion();
                await Navigation.PopAsync();
                return;
            }

            BindingContext = ViewModel;

            InitializeComponent();

            ViewModel.ConfigurarCabecera(Language.Ajustes_Subtitulo, "\uF013", null);

            // IdiomaBox exists only after InitializeComponent, so picker setup must follow it.
            IdiomaBox.ItemsSource = ViewModel.IdiomasDisponibles;
            IdiomaBox.SelectedItem = ViewModel.IdiomaSeleccionado;
            // The handler is attached after the initial selection is set, so that selection does
            // not trigger a client update.
            IdiomaBox.SelectedIndexChanged += SeleccionarIdioma;

            await PopupNavigation.Instance.PopAsync();
        }

        protected void SeleccionarIdioma(object sender, EventArgs e)
        {
            // A cleared or non-Idioma selection casts to null and is ignored.
            var Seleccion = IdiomaBox.SelectedItem as Idioma;

            if (Seleccion != null)
            {
                ViewModel.IdiomaSeleccionado = Seleccion;
                ViewModel.ActualizarIdiomaCliente();
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The title is set again on every appearance.
            SetTitle(Language.Ajustes_Titulo);
        }
    }
}

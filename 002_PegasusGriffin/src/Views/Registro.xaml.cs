/*
 * Runs the customer sign-up page. The view model loads its data behind a loading popup. If that
 * fails, the page shows the error and closes itself; an outdated app version also opens the store
 * page. On success it binds the view model and builds the XAML. It fills the country, province and
 * town pickers and chains them so each choice reloads the lists below it. Saving sends the
 * registration through the view model and closes the page once it succeeds.
 */
namespace Pegasus.Griffin.Views
{
    using Rg.Plugins.Popup.Services;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using Xamarin.Forms.PlatformConfiguration;
    using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
    using Xamarin.Essentials;
    using Pegasus.Griffin.Controls;
    using Pegasus.Griffin.Recursos;
    using Pegasus.Griffin.ViewModels;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Registro : ToolbarPage
    {
        protected async override void InicializarFormulario()
        {
            // The popup stays up through both outcomes and is only removed at the end of this
            // method.
            await PopupNavigation.Instance.PushAsync(new LoadingPage(""));
            var result = await ViewModel.InicializarDatos();
            if (!result.Success)
            {
                // An outdated version is the only failure that also opens the store page for this
                // device.
                if (result.Code == Models.ResponseModels.ResponseResults.VERSION_UNUPDATED)
                {
                    await DisplayAlert(Language.Informacion, result.Message, Language.Aceptar);
                    // The Android store URL is used when the platform code equals "AND"; any other
                    // code gets the iOS URL.
                    await Launcher.OpenAsync(
                        new System.Uri(Utils.ObtenerPlataforma() == "AND" ? ModGlobal.AndroidStoreURL : ModGlobal.iOSStoreURL));
                }
                else await DisplayAlert(Language.ERROR, result.Message, Language.Aceptar);
                // On any failure the page is left without building its controls or pickers.
                await Navigation.PopAsync();
            }
            else
            {
                BindingContext = ViewModel;
                // The binding context is set before the XAML loads, so bindings resolve against
                // the loaded view model.
                InitializeComponent();
                HideUserButton();

                ViewModel.ConfigurarCabecera(Language.Registro_Subtitulo, "\uF007", null);


                // Se cargan las listas de valores de los combos

                PaisPicker.ItemsSource = ViewModel.NombresPaises;
                ProvinciaPicker.IsEnabled = true;
                ProvinciaPicker.ItemsSource = ViewModel.NombresProvincias;
                PuebloPicker.IsEnabled = true;
                PuebloPicker.ItemsSource = ViewModel.NombresCiudades;


                // Se atienden los eventos de cambio por si el usuario elige otro país o provincia
                ProvinciaPicker.SelectedIndexChanged += ProvinciaSelected;
                PaisPicker.SelectedIndexChanged += PaisSelected;

                // An index of -1 means nothing is selected, so a picker stays disabled until its
                // parent has a value.
                ProvinciaPicker.IsEnabled = ViewModel.Pais > -1;
                PuebloPicker.IsEnabled = ViewModel.Provincia > -1;
            }

            await PopupNavigation.Instance.PopAsync();
        }

        /// <summary>
        /// Puesto un país en el combo se recargan los combos de provincia y ciudad
        /// </summary>
        private async void PaisSelected(object sender, System.EventArgs e)
        {
            // Town is disabled until a province is picked; both child selections are reset before
            // the lists reload.
            PaisPicker.IsEnabled = true;
            ProvinciaPicker.IsEnabled = true;
            PuebloPicker.IsEnabled = false;
            ViewModel.Provincia = -1;
            ViewModel.Ciudad = -1;

            // Any failure shows a generic server error, not the returned message, and closes the
            // page.
            if (!(await ViewModel.ActualizarListas()).Success)
            {
                await DisplayAlert(Language.ERROR, Language.ERROR_Servidor, Language.Aceptar);
                await Navigation.PopAsync();
            }
        }

        /// <summary>
        /// Puesta una provincia en el combo se recarga el combo de ciudad
        /// </summary>
        private async void ProvinciaSelected(object sender, System.EventArgs e)
        {
            // Only a real province choice reloads the towns; a -1 value loads nothing.
            if (ViewModel.Provincia > -1)
            {
                ViewModel.Ciudad = -1;
                ProvinciaPicker.IsEnabled = true;
                PuebloPicker.IsEnabled = true;

                await ViewModel.ActualizarCiudades();
            }
        }

        private async void MostrarTerminos(object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(new MostrarFichero("TerminosCondiciones", Language.Terminos_Titulo));
        }

        private async void GuardarBtnClicked(object sender, System.EventArgs e)
        {
            // The popup is removed before any alert, so the message is not hidden behind it.
            await PopupNavigation.Instance.PushAsync(new LoadingPage(""));
            var confirmacion = await ViewModel.RegistrarCliente();
            await PopupNavigation.Instance.PopAsync();

            if (confirmacion.Success)
            {
                await DisplayAlert(Language.Informacion, Language.Mensaje_RegistroExito, Language.Aceptar);
                // The page closes only after a successful registration; on an error the form stays
                // open for changes.
                await Navigation.PopAsync();
            }
            else await DisplayAlert(Language.ERROR, confirmacion.Message, Language.Aceptar);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            SetTitle(Language.Registro_Titulo);
            // The header is set up again each time the page reappears, for example after returning
            // from the terms page.
            if (ViewModel != null)
            {
                ViewModel.ConfigurarCabecera(Language.Registro_Subtitulo, "\uF007", null);
            }
        }
    }
}

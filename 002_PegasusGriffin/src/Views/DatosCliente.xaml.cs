/*
 * Customer data form page. The constructor records whether this is a first-time setup and then
 * releases InicializarFormulario. That method shows a loading popup, loads the data through the
 * view model, binds it, builds the XAML and fills the country, province and town pickers. Choosing
 * a country reloads the dependent lists, and choosing a province reloads the towns; the shared
 * InitializingLists flag stops the selection events raised during start-up from clearing the saved
 * province and town. Saving goes through the view model, and a TOKEN_INCORRECT result on loading
 * or saving closes the session.
 */
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Recursos;
using Pegasus.Griffin.ViewModels;
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pegasus.Griffin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DatosCliente : ToolbarPage
    {
        private DatosClienteViewModel ViewModel = new DatosClienteViewModel();
        /// <summary>
        /// Starts true so InicializarFormulario waits until the constructor has stored PrimeraVez;
        /// the constructor clears it as its last step.
        /// </summary>
        private bool SemaforoRojo = true;
        /// <summary>
        /// Stays true until the first country or province selection event has passed; while it is
        /// true, those events keep the stored province and town instead of resetting them to -1.
        /// </summary>
        private bool InitializingLists = true;

        public DatosCliente(bool primeraVez = false)
        {
            ViewModel.PrimeraVez = primeraVez;
            SemaforoRojo = false;
        }

        protected override async void InicializarFormulario()
        {
            await PopupNavigation.Instance.PushAsync(new Controls.LoadingPage(""), true);

            // Polls every 10 ms, so the view model is never initialized before PrimeraVez has been
            // set.
            while (SemaforoRojo)
            {
                await Task.Delay(10);
            }

            ViewModelMessage result = await ViewModel.InicializarDatos();

            if (!result.Success)
            {
                await DisplayAlert(Language.ERROR, result.Message, Language.Aceptar);
                if (result.Code == Models.ResponseModels.ResponseResults.TOKEN_INCORRECT)
                {
                    await CerrarSesion();
                }
                // Both the loading popup and this page are removed on failure, so an unbound form
                // is never left on screen.
                await PopupNavigation.Instance.PopAsync(true);
                await Navigation.PopAsync();
                return;
            }

            // The binding context is set before InitializeComponent so the bindings resolve
            // against the already loaded view model as soon as the XAML is built.
            BindingContext = ViewModel;

            InitializeComponent();

            ViewModel.ConfigurarCabecera(Language.MisDatos_Subtitulo, "\uF007", null);
          
            PaisPicker.ItemsSource = ViewModel.NombresPaises;
            ProvinciaPicker.IsEnabled = true;
            ProvinciaPicker.ItemsSource = ViewModel.NombresProvincias;
            PuebloPicker.IsEnabled = true;
            PuebloPicker.ItemsSource = ViewModel.NombresCiudades;

            // The handlers are attached before InicializarListas runs, so any selection change it
            // causes reaches them while InitializingLists is still true.
            PaisPicker.SelectedIndexChanged += PaisSelected;
            ProvinciaPicker.SelectedIndexChanged += ProvinciaSelected;

            // On first-time setup there is no back button or password change, and the terms and
            // advertising consent stay visible; otherwise those two are hidden.
            if (ViewModel.PrimeraVez)
            {
                HideBackButton();
                ChangePassLabel.IsVisible = false;
                ChangePassLabel.IsEnabled = false;
                await DisplayAlert(Language.Atencion, Language.Mensaje_NuevosDatos, Language.Aceptar);
            }
            else
            {
                TerminosLayout.IsEnabled = false;
                TerminosLayout.IsVisible = false;
                AceptaPublicidadCheckbox.IsVisible = false;
                AceptaPublicidadCheckbox.IsEnabled = false;
            }

            
            await ViewModel.InicializarListas();

            // A value of -1 means nothing is selected: for example, Pais 3 with Provincia -1
            // enables the province picker and leaves the town picker disabled.
            ProvinciaPicker.IsEnabled = ViewModel.Pais > -1;
            PuebloPicker.IsEnabled = ViewModel.Provincia > -1;
            
            await PopupNavigation.Instance.PopAsync(true);
        }

        private async void PaisSelected(object sender, EventArgs e)
        {
            PaisPicker.IsEnabled = true;

            ProvinciaPicker.IsEnabled = true;
            PuebloPicker.IsEnabled = false;
            // After start-up, picking a new country invalidates the chosen province and town, so
            // both go back to -1 before the lists reload.
            if (!InitializingLists)
            {
                ViewModel.Provincia = -1;
                ViewModel.Ciudad = -1;
            }

            ViewModelMessage result = await ViewModel.ActualizarListas();
            // With no saved province no event has ended the start-up phase; the user's first pick must not be skipped.
            InitializingLists = false;
            if (!result.Success)
            {
                await DisplayAlert(Language.ERROR, Language.ERROR_Servidor, Language.Aceptar);
                await Navigation.PopAsync();
                return;
            }
        }

        private async void ProvinciaSelected(object sender, EventArgs e)
        {
            // Events where no province is selected are ignored, such as those that follow
            // PaisSelected resetting it to -1.
            if (ViewModel.Provincia > -1)
            {
                if (!InitializingLists)
                {
                    ViewModel.Ciudad = -1;
                    ProvinciaPicker.IsEnabled = true;
                    await ViewModel.ActualizarCiudades();
                }
                else
                {
                    // The first event during start-up comes from restoring the saved province, so
                    // the saved town is kept and no reload is done.
                    InitializingLists = false;
                }
                PuebloPicker.IsEnabled = true;
            }
        }

        private async void GuardarBtnClicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PushAsync(new Controls.LoadingPage(""), true);
            ViewModelMessage result = await ViewModel.GuardarDatosCliente();
            await PopupNavigation.Instance.PopAsync(true);

            if (!result.Success)
            {
                await DisplayAlert(Language.ERROR, result.Message, Language.Aceptar);
                if (result.Code == Models.ResponseModels.ResponseResults.TOKEN_INCORRECT)
                {
                    await CerrarSesion();
                }
                return;
            }

            await DisplayAlert(Language.Informacion, Language.Mensaje_DatosActualizados, Language.Aceptar);

            if (ViewModel.PrimeraVez)
            {
                Navigation.InsertPageBefore(new MenuPrincipal(), this);
                VariablesPersistentes.EscribirBooleano("PrimeraVez", false);
                await VariablesPersistentes.GuardarCambios();
            }
            await Navigation.PopAsync();
        }

        protected async void CambiarBtnClicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new CambiarContrasena(""));
        }

        private async void MostrarTerminos(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new MostrarFichero("TerminosCondiciones", Language.Terminos_Titulo));
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            SetTitle(Language.MisDatos_Titulo);

            // Reapplies the header each time the page becomes visible again, for example after
            // returning from the password or terms page.
            if (ViewModel != null)
                ViewModel.ConfigurarCabecera(Language.MisDatos_Subtitulo, "\uF007", null);
        }
    }
}

using Pegasus.Griffin.Controls;
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Models.ResponseModels;
using Pegasus.Griffin.Recursos;
using Pegasus.Griffin.ViewModels;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pegasus.Griffin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RecuperarContrasena : ContentPage
    {
        /// <summary>
        /// One view model instance serves both the data loading at page start and the recovery
        /// request sent later, so state gathered during initialization is still there when the send
        /// button runs.
        /// </summary>
        RecuperarViewModel ViewModel = new RecuperarViewModel();
        public RecuperarContrasena()
        {
            // This call is not awaited, so the constructor returns before the page's controls
            // exist; they are built only after InicializarDatos finishes.
            InicializarFormulario();
        }

        async void InicializarFormulario()
        {
            await ViewModel.InicializarDatos();

            // The binding context is set before InitializeComponent, so the controls bind to
            // already-loaded data as they are created.
            BindingContext = ViewModel;

            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
        }

        private void CancelTapped(object s, EventArgs e)
        {
            Navigation.PopAsync();
        }

        async void EnviarBtnClicked(object sender, EventArgs e)
        {
            // The loading popup covers the request and is removed before any alert appears.
            await PopupNavigation.Instance.PushAsync(new LoadingPage(""));
            ViewModelMessage dato = await ViewModel.RecuperarContrasena();
            await PopupNavigation.Instance.PopAsync();
            if (dato.Success)
            {
                await DisplayAlert(Language.Informacion, Language.Mensaje_RecuperarExito, Language.Aceptar);
                await Navigation.PopAsync();
            }
            else
            {
                // An outdated app version is reported, then the store page opens.
                if (dato.Code == ResponseResults.VERSION_UNUPDATED)
                {
                    await DisplayAlert(Language.Informacion, dato.Message, Language.Aceptar);
                    // Only the platform code "AND" selects the Android store URL; any other value
                    // opens the iOS one.
                    await Xamarin.Essentials.Launcher.OpenAsync(new Uri(Utils.ObtenerPlataforma() == "AND" ? ModGlobal.AndroidStoreURL : ModGlobal.iOSStoreURL));
                }
                else
                {
                    await DisplayAlert(Language.ERROR, dato.Message, Language.Aceptar);
                }
            }
        }
    }
}

/*
 * Starts a charge for one of the user's plates. NuevaCargaViewModel loads the plates and chargers,
 * which fill the picker and list. A charger is chosen either by tapping a free one or by scanning
 * its QR code. Each async action opens a loading popup first, and whichever method finishes the
 * action closes it; StartCharge closes the popup its callers opened. Scanning subscribes to the
 * "Cargadores" message until this page appears again. After a charge starts, CargaActual takes
 * this page's place in the navigation stack.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using Pegasus.Griffin.ViewModels;
using Pegasus.Griffin.Controls;
using Pegasus.Griffin.Models.ResponseModels;
using Plugin.PushNotification;
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Recursos;
using ZXing.Net.Mobile.Forms;
using Xamarin.Essentials;

namespace Pegasus.Griffin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NuevaCarga : ToolbarPage
    {

        /// <summary>
        /// Created with the page, so it exists before any data is loaded; OnAppearing still checks
        /// it for null.
        /// </summary>
        NuevaCargaViewModel ViewModel = new NuevaCargaViewModel();

        /// <summary>
        /// Left empty: InitializeComponent runs only in InicializarFormulario after a successful
        /// load, so named controls such as PlatePicker are unset until then.
        /// </summary>
        public NuevaCarga()
        {
        }

        protected override async void InicializarFormulario()
        {
            await PopupNavigation.Instance.PushAsync(new LoadingPage(""), true);

            ViewModelMessage result = await ViewModel.InicializarDatos();

            if (!result.Success)
            {
                await DisplayAlert(Language.ERROR, result.Message, Language.Aceptar);
                // An invalid token also ends the session before the page is closed.
                if (result.Code == ResponseResults.TOKEN_INCORRECT)
                {
                    await CerrarSesion();
                }
                await Navigation.PopAsync();
            }
            else
            {
                // The binding context is set before InitializeComponent so the XAML bindings
                // resolve against the loaded view model.
                BindingContext = ViewModel;

                InitializeComponent();

                ViewModel.ConfigurarCabecera(Language.NuevaCarga_Subtitulo, "c", (string)(OnPlatform<string>)Application.Current.Resources["IPKHIconFont2"]);

                PlatePicker.ItemsSource = ViewModel.Matriculas;
                // The first plate is selected before the handler is attached, so this initial
                // selection does not run OnPlatePickerChanged or reload the chargers.
                PlatePicker.SelectedIndex = 0;
                PlatePicker.SelectedIndexChanged += OnPlatePickerChanged;

                ChargersView.ItemsSource = ViewModel.Dispositivos;
                ChargersView.ItemSelected += DeviceSelected;
            }

            // Runs on both paths, so the loading popup is also closed after a failed load has
            // already left the page.
            await PopupNavigation.Instance.PopAsync(true);
        }

        protected async void ScanBtnClicked(object s, EventArgs e)
        {
            if (await ObtenerPermisos())
            {
                // Receives the scanned text from the scanner page; OnAppearing removes this
                // subscription when the page shows again, so repeated scans do not stack handlers.
                MessagingCenter.Subscribe<string>(this, "Cargadores", OnQRScanned);
                await Navigation.PushAsync(new LectorQR());
            }
            else
            {
                await DisplayAlert(Language.ERROR, Language.ERROR_LectorQrSinPermisos, Language.Aceptar);
            }
        }

        protected async void OnQRScanned(string s)
        {
            await PopupNavigation.Instance.PushAsync(new LoadingPage(""), true);

            // With no plate selected, no lookup is made and control falls through to the final
            // popup close.
            MatriculaEnParking selectedPlate = PlatePicker.SelectedItem as MatriculaEnParking;

            if (selectedPlate != null)
            {
                ViewModelMessage vmMessage = await ViewModel.CargarDispositivo(selectedPlate.IdParking, s);

                if (!vmMessage.Success)
                {
                    await DisplayAlert(Language.ERROR, vmMessage.Message, Language.Aceptar);
                }
                else if (!ViewModel.Seleccionado.Disponible)
                {
                    // A charger that is not available gets the same "occupied" message as one that
                    // is not activated.
                    await DisplayAlert(Language.ERROR, Language.ERROR_CargadorOcupado, Language.Aceptar);
                }
                else if (!ViewModel.Seleccionado.Activado)
                {
                    await DisplayAlert(Language.ERROR, Language.ERROR_CargadorOcupado, Language.Aceptar);
                }
                else
                {
                    // StartCharge closes the loading popup itself; the popup open now may be
                    // CargaActual's own.
                    await StartCharge();
                    // Returns early because StartCharge has already closed the loading popup.
                    return;
                }
            }

            // Checks the stack so a pop is never attempted when no popup is open.
            if (PopupNavigation.Instance.PopupStack.Count > 0) await PopupNavigation.Instance.PopAsync(true);
        }

        private async void MostrarTerminos(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new MostrarFicheroV2("TerminosCargadores", Language.TerminosCargas_Titulo));
        }

        protected async void StartBtnClicked(object s, EventArgs e)
        {
            await PopupNavigation.Instance.PushAsync(new LoadingPage(""), true);
            await StartCharge();
        }

        private async Task StartCharge()
        {
            MatriculaEnParking selectedPlate = PlatePicker.SelectedItem as MatriculaEnParking;

            if (selectedPlate != null)
            {
                // The charge is started with the plate's Id, while charger lookups use its
                // IdParking.
                ViewModelMessage result = await ViewModel.IniciarCarga(selectedPlate.Id);

                // The popup is closed before any alert so the alert is not left under the loading
                // screen.
                if (PopupNavigation.Instance.PopupStack.Count > 0) await PopupNavigation.Instance.PopAsync(true);

                if (!result.Success)
                {
                    await DisplayAlert(Language.ERROR, result.Message, Language.Aceptar);
                }
                else
                {
                    await DisplayAlert(Language.Informacion, Language.Mensaje_CargaIniciada, Language.Aceptar);

                    // Inserting CargaActual below this page and then popping replaces this page,
                    // so Back does not return to the new-charge form.
                    Navigation.InsertPageBefore(new CargaActual(), this);
                    await Navigation.PopAsync();
                }
            }
            else if (PopupNavigation.Instance.PopupStack.Count > 0) await PopupNavigation.Instance.PopAsync(true);
        }

        protected async void DeviceSelected(object s, EventArgs e)
        {
            var cargador = ChargersView.SelectedItem as Dispositivo;

            if (cargador != null)
            {
                if (cargador.Activado && cargador.Disponible)
                {
                    ViewModel.Seleccionado = cargador;
                }
                else
                {
                    await DisplayAlert(Language.ERROR, Language.ERROR_CargadorOcupado, Language.Aceptar);
                }
            }

            // Clearing the selection lets the same charger be tapped again. It re-raises this
            // handler with a null item, which only clears the selection again.
            ChargersView.SelectedItem = null;
        }

        protected async void OnPlatePickerChanged(object s, EventArgs e)
        {
            MatriculaEnParking selectedPlate = PlatePicker.SelectedItem as MatriculaEnParking;

            if (selectedPlate != null)
            {
                // Reloads the charger list for the parking of the newly chosen plate.
                ViewModelMessage vmMessage = await ViewModel.CargarDispositivos(selectedPlate.IdParking);

                if (!vmMessage.Success)
                {
                    await DisplayAlert(Language.ERROR, vmMessage.Message, Language.Aceptar);
                   
                }
            }
        }

        protected async Task<bool> ObtenerPermisos()
        {
            var cameraStatus = await Permissions.CheckStatusAsync<Permissions.Camera>();

            if (cameraStatus == PermissionStatus.Granted)
                return true;

            // On iOS a denied camera permission cannot be requested again, so the method returns
            // false without prompting.
            if (cameraStatus == PermissionStatus.Denied && DeviceInfo.Platform == DevicePlatform.iOS)
            {
                return false;
            }

            // Shows the explanation only when the platform asks for one before requesting again.
            if (Permissions.ShouldShowRationale<Permissions.Camera>())
            {
                await DisplayAlert(Language.Informacion, Language.Permisos_Camara, Language.Aceptar);
            }

            cameraStatus = await Permissions.RequestAsync<Permissions.Camera>();

            return cameraStatus == PermissionStatus.Granted;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            SetTitle(Language.NuevaCarga_Titulo);
            // Reapplies the header subtitle and icon each time the page returns to view.
            if (ViewModel != null) ViewModel.ConfigurarCabecera(Language.NuevaCarga_Subtitulo, "c", (string)(OnPlatform<string>)Application.Current.Resources["IPKHIconFont2"]);
            MessagingCenter.Unsubscribe<string>(this, "Cargadores");
        }
    }
}

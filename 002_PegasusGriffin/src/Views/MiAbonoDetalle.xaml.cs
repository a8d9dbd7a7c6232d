/*
 * Shows the detail of one contract and lets the user change its plates, its renewal setting and
 * buy supplements. The constructor stores the contract in the view model and clears the
 * SemaforoRojo flag. InicializarFormulario waits for that flag, loads the data, then either
 * reports the error and leaves the page, or binds the view model and wires the controls. The
 * handlers forward user actions to the view model under a loading popup, and on success send the
 * "Abono" message.
 */
using System;
using System.Threading.Tasks;
using Pegasus.Griffin.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;
using Pegasus.Griffin.Controls;
using Pegasus.Griffin.ViewModels;

namespace Pegasus.Griffin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MiAbonoDetalle : ToolbarPage
    {
        private MiAbonoDetalleViewModel ViewModel = new MiAbonoDetalleViewModel();

        /// <summary>
        /// Starts true so InicializarFormulario waits until the constructor body has set the
        /// contract and subtitle.
        /// </summary>
        private bool SemaforoRojo = true;

        private string Subtitulo;

        public MiAbonoDetalle(Contrato contrato, string subtitulo)
        {
            // ViewModel already exists here because its field initializer runs before the
            // constructor body.
            ViewModel.ContratoActual = contrato;
            this.SemaforoRojo = false;
            this.Subtitulo = subtitulo;
        }

        /// <summary>
        /// The loading popup pushed first is popped at the end on both the failure and the success
        /// path.
        /// </summary>
        protected override async void InicializarFormulario()
        {
            await PopupNavigation.Instance.PushAsync(new LoadingPage(""), true);

            // Polls every 10 ms while the constructor has not yet cleared the flag.
            while (this.SemaforoRojo)
            {
                await Task.Delay(10);
            }

            ViewModelMessage result = await ViewModel.InicializarDatos();

            if (!result.Success)
            {
                await DisplayAlert(Recursos.Language.ERROR, result.Message, Recursos.Language.Aceptar);

                // An invalid token closes the session before the page is popped.
                if (result.Code == Models.ResponseModels.ResponseResults.TOKEN_INCORRECT)
                {
                    await CerrarSesion();
                }

                await Navigation.PopAsync();
            }
            else
            {
                // The binding context is set before InitializeComponent, and the controls used
                // below and in the handlers exist only after that call, so both wait until the
                // data has loaded.
                BindingContext = ViewModel;

                InitializeComponent();

                ViewModel.ConfigurarCabecera(this.Subtitulo, "\uF328", null);

                this.SetTitle(Recursos.Language.MenuAbonos_Historico);

                PlatesView.ItemsSource = ViewModel.Matriculas;
                PlatesView.ItemSelected += NoBar;
                PlatePicker.ItemsSource = ViewModel.MatriculasSinAgregar;
                RenovacionPicker.ItemsSource = ViewModel.Renovaciones;
                // True selects index 1 and false selects index 0. The handler is attached
                // afterwards, so this first assignment does not call SeleccionarRenovacion.
                RenovacionPicker.SelectedIndex = ViewModel.Renovacion != false ? 1 : 0;
                RenovacionPicker.SelectedIndexChanged += RenovacionIndexSelected;
                // Both pickers are enabled only while ViewModel.NoCaducado is true.
                PlatePicker.IsEnabled = ViewModel.NoCaducado;
                RenovacionPicker.IsEnabled = ViewModel.NoCaducado;
                PlatePicker.IsEnabled = ViewModel.NoCaducado;
                RenovacionPicker.IsEnabled = ViewModel.NoCaducado;
            }

            await PopupNavigation.Instance.PopAsync(true);
        }

        protected void NoBar(object sender, EventArgs e)
        {
            // Clears the selection so tapped rows act only as a display list.
            var lista = sender as ListView;
            if (lista != null)
            {
                lista.SelectedItem = null;
            }
        }

        protected void AgregarMatricula(object sender, EventArgs e)
        {
            // With nothing picked the tap is ignored. After adding, the picker is reset for the
            // next choice.
            var matricula = PlatePicker.SelectedItem as Matricula;
            if (matricula != null)
            {
                ViewModel.AgregarMatricula(matricula.Id);
                PlatePicker.SelectedItem = null;
            }
        }

        protected void QuitarMatricula(object sender, EventArgs e)
        {
            // Only an IndexLabel carries the IndexId of the plate to remove.
            if (sender is IndexLabel)
            {
                ViewModel.QuitarMatricula((sender as IndexLabel).IndexId);
            }
        }

        private async void VerAparcamientos(object sender, EventArgs e)
        {
            //mostramos el listado de aparcamientos
            await PopupNavigation.Instance.PushAsync(new PopupListaAparcamientos(ViewModel.Aparcamientos), true);
        }

        private void RenovacionIndexSelected(object sender, EventArgs e)
        {
            // Passes the picker index, where 0 and 1 match the mapping used during initialisation.
            ViewModel.SeleccionarRenovacion(RenovacionPicker.SelectedIndex);
        }

        protected void MostrarInfo(object sender, EventArgs e)
        {
            // Inserts the supplement price of the contract type's ValidezContratos into the
            // localized text.
            DisplayAlert(Recursos.Language.Informacion, string.Format(Recursos.Language.Contrato_SuplementosInfo, ViewModel.ContratoActual.Tipo.ValidezContratos.PrecioSuplemento), Recursos.Language.Aceptar);
        }

        protected void MostrarInfoRenovacion(object sender, EventArgs e)
        {
            DisplayAlert(Recursos.Language.Informacion, Recursos.Language.Contrato_RenovacionInfo, Recursos.Language.Aceptar);
        }

        private async void ActualizarRenovacionContrato(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PushAsync(new LoadingPage(""), true);

            ViewModelMessage result = await ViewModel.ActualizarRenovacionContrato();

            // The loading popup is removed before any alert is shown.
            await PopupNavigation.Instance.PopAsync(true);

            if (result.Success)
            {
                await DisplayAlert(Recursos.Language.Informacion, Recursos.Language.Mensaje_RenovacionCompletada, Recursos.Language.Aceptar);
                // Notifies subscribers of "Abono" that the contract changed. The page stays open.
                MessagingCenter.Send<object>(this, "Abono");
            }
            else
            {
                await DisplayAlert(Recursos.Language.ERROR, result.Message, Recursos.Language.Aceptar);
            }
        }

        protected async void PurchaseSupplements(object sender, EventArgs e)
        {
            // Disabled so repeated taps cannot start a second purchase while one is running.
            ComprarBtn.IsEnabled = false;

            await PopupNavigation.Instance.PushAsync(new LoadingPage(""), true);

            ViewModelMessage result = await ViewModel.ComprarSuplementosAddicionales();

            await PopupNavigation.Instance.PopAsync(true);

            if (result.Success)
            {
                await DisplayAlert(Recursos.Language.Informacion, Recursos.Language.Mensaje_SuplementoComprado, Recursos.Language.Aceptar);
                MessagingCenter.Send<object>(this, "Abono");
                // After a successful purchase the page is left.
                await Navigation.PopAsync();
            }
            else
            {
                await DisplayAlert(Recursos.Language.ERROR, result.Message, Recursos.Language.Aceptar);

                if (result.Code == Models.ResponseModels.ResponseResults.TOKEN_INCORRECT)
                {
                    await CerrarSesion();
                }
            }

            // Re-enabled on both the success and the failure path.
            ComprarBtn.IsEnabled = true;

        }

        /// <summary>
        /// Reapplies the title and header each time the page appears.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            this.SetTitle(Recursos.Language.MenuAbonos_Historico);
            if (ViewModel != null)
            {
                ViewModel.ConfigurarCabecera(this.Subtitulo, "\uF328", null);
            }
        }

    }
}

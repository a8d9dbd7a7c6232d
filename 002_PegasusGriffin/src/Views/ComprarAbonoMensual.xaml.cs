/*
 * Builds the page for buying a monthly pass for a given contract type, backed by a
 * ComprarAbonoViewModel that owns all data and purchase logic. Setup waits for the constructor to
 * store the contract, then loads data and wires the pickers and list only if loading succeeded; on
 * failure it alerts, signs out on a token error and closes the page. Picker handlers push each
 * choice into the view model, and PagarContrato runs the purchase and broadcasts "Abono" on
 * success.
 */
using Pegasus.Griffin.Controls;
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Models.ResponseModels;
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
    public partial class ComprarAbonoMensual : ToolbarPage
    {
        private ComprarAbonoViewModel ViewModel = new ComprarAbonoViewModel();
        /// <summary>
        /// Starts true so InicializarFormulario waits until the constructor body has stored the
        /// contract type.
        /// </summary>
        private bool SemaforoRojo = true;

        public ComprarAbonoMensual(TipoContrato actual)
        {
            ViewModel.ContratoActual = actual;
            SemaforoRojo = false;
        }

        protected override async void InicializarFormulario()
        {
            //Cargando...
            await PopupNavigation.Instance.PushAsync(new LoadingPage(""));

            // Polls every 10 ms; if this runs before the constructor body has finished,
            // InicializarDatos would otherwise see no ContratoActual.
            while (SemaforoRojo)
                await Task.Delay(10);

            var result = await ViewModel.InicializarDatos();

            if (!result.Success)
            {
                await DisplayAlert(Language.ERROR, result.Message, Language.Aceptar);
                if (result.Code == ResponseResults.TOKEN_INCORRECT)
                {
                    await CerrarSesion();
                }
                await Navigation.PopAsync();
            }
            else
            {
                // BindingContext is set before InitializeComponent so XAML bindings resolve
                // against the loaded view model, and the named controls below exist only after
                // InitializeComponent.
                BindingContext = ViewModel;
                InitializeComponent();

                ViewModel.CambiarCabecera(ViewModel.ContratoActual.Nombre);

                MatriculasPicker.ItemsSource = ViewModel.Matriculas;
                MatriculasPicker.SelectedIndexChanged += OnPickerSelectedIndexChanged;

                PlatePicker.ItemsSource = ViewModel.MatriculasParaAgregar;

                PlatesView.ItemsSource = ViewModel.MatriculasSuplementarias;
                PlatesView.ItemSelected += NoBar;

                MesPicker.ItemsSource = ViewModel.Meses;
                MesPicker.SelectedIndexChanged += OnMesSelectedIndexChanged;
                // Handlers are attached before the indexes are set. An index of -1 leaves
                // SelectedItem null, so no month is pushed. Index 0 selects the first renewal
                // option through RenovacionIndexSelected when it changes the index.
                MesPicker.SelectedIndex = -1;

                RenovacionPicker.ItemsSource = ViewModel.Renovaciones;
                RenovacionPicker.SelectedIndexChanged += RenovacionIndexSelected;
                RenovacionPicker.SelectedIndex = 0;
            }

            //Cargando OFF
            await PopupNavigation.Instance.PopAsync();
        }

        /// <summary>
        /// Clears the list selection at once so tapping a supplementary plate leaves no row
        /// highlighted.
        /// </summary>
        protected void NoBar(object sender, EventArgs e)
        {
            ListView lv = sender as ListView;
            if (lv != null)
            {
                lv.SelectedItem = null;
            }
        }

        protected void AgregarMatricula(object sender, EventArgs e)
        {
            Matricula matricula = PlatePicker.SelectedItem as Matricula;
            if (matricula != null)
            {
                ViewModel.AgregarMatricula(matricula.Id);
                // Resetting the picker lets the user pick the next plate to add from a blank
                // state.
                PlatePicker.SelectedItem = null;
            }
        }

        protected void QuitarMatricula(object sender, EventArgs e)
        {
            IndexLabel lbl = sender as IndexLabel;
            if (lbl != null)
            {
                // The label carries the index of the plate to remove in its IndexId.
                ViewModel.QuitarMatricula(lbl.IndexId);
            }
        }

        protected void MostrarInfo(object sender, EventArgs e)
        {
            // Shows the supplement price in the current country's currency format inside the
            // localized info text.
            DisplayAlert(Language.Informacion, string.Format(Language.Contrato_SuplementosInfo, ModGlobal.PaisActual.FormatearImporte(ViewModel.ContratoActual.ValidezContratos.PrecioSuplemento)), Language.Aceptar);
        }

        private void OnMesSelectedIndexChanged(object sender, EventArgs e)
        {
            Picker p = sender as Picker;
            if (p != null)
            {
                string mes = p.SelectedItem as string;
                if (mes != null)
                {
                    ViewModel.MesSeleccionado = mes;
                }
            }
        }

        private void OnPickerSelectedIndexChanged(object sender, EventArgs e)
        {
            Picker p = sender as Picker;
            if (p != null)
            {
                Matricula m = p.SelectedItem as Matricula;
                if (m != null)
                {
                    ViewModel.Matricula = m.Id;
                }
            }
        }
        private async void VerTerminos(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new MostrarFichero(nombreArchivo: "TextoAbonados", titulo: Language.TerminosAbonado_Titulo));
        }

        private async void VerAparcamientos(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PushAsync(new PopupListaAparcamientos(ViewModel.Aparcamientos));
        }

        private void RenovacionIndexSelected(object sender, EventArgs e)
        {
            // Passes the raw picker index, so the renewal options must keep the same order as
            // ViewModel.Renovaciones.
            ViewModel.SeleccionarRenovacion(RenovacionPicker.SelectedIndex);
        }

        private async void PagarContrato(object sender, EventArgs e)
        {
            // Disabled for the whole request so repeated taps cannot start a second purchase; it
            // is turned back on at the end in both outcomes.
            ComprarBtn.IsEnabled = false;

            await PopupNavigation.Instance.PushAsync(new LoadingPage(""));
            var result = await ViewModel.ComprarContrato();
            await PopupNavigation.Instance.PopAsync();

            if (result.Success)
            {
                await DisplayAlert(Language.Informacion, Language.Mensaje_AbonoComprado, Language.Aceptar);
                // Tells any subscriber to the "Abono" message that a pass was bought, before this
                // page closes.
                MessagingCenter.Send<object>(this, "Abono");
                await Navigation.PopAsync();
            }
            else
            {
                await DisplayAlert(Language.ERROR, result.Message, Language.Aceptar);
                if (result.Code == ResponseResults.TOKEN_INCORRECT)
                {
                    await CerrarSesion();
                }
            }

            ComprarBtn.IsEnabled = true;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            SetTitle(Language.Contrato_AbonoTitulo);

            // The contract name is set in the constructor, so the header can be refreshed each
            // time the page reappears.
            if(ViewModel != null)
                ViewModel.CambiarCabecera(ViewModel.ContratoActual.Nombre);
        }
    }
}

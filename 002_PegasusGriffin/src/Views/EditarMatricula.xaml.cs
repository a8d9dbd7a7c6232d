/*
 * Edit page for an existing enrollment: the constructor stores the enrollment and clears a flag,
 * and InicializarFormulario waits on that flag before loading the view model's data behind a
 * loading popup. Only after the load succeeds does it bind, build the XAML and fill the card and
 * associated-entity pickers, preselecting the current values. Picker changes are passed to the
 * view model by id. The save button sends the update and, on success, notifies listeners on the
 * "Matriculas" message and closes the page. Every failure shows its message, and an invalid token
 * also closes the session.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Pegasus.Griffin.Controls;
using Pegasus.Griffin.ViewModels;
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Models.Entidades;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Pegasus.Griffin.Models.ResponseModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pegasus.Griffin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditarMatricula : ToolbarPage
    {
        /// <summary>
        /// ViewModel.
        /// </summary>
        private EditarMatriculaViewModel ViewModel = new EditarMatriculaViewModel();

        /// <summary>
        /// Semaforo para esperar hasta que se asigne un código.
        /// </summary>
        private bool SemaforoRojo = true;

        /// <summary>
        /// Constructor por defecto.
        /// </summary>
        /// <param name="m">Matrícula</param>
        public EditarMatricula(Matricula m)
        {
            ViewModel.MatriculaActual = m;
            // Cleared only after the enrollment is assigned, so the wait loop in
            // InicializarFormulario never loads data without it.
            SemaforoRojo = false;
        }

        /// <summary>
        /// Inicializa el formulario.
        /// </summary>
        protected override async void InicializarFormulario()
        {
            await PopupNavigation.Instance.PushAsync(new LoadingPage(""), true);
            // Polls every 10 ms until the constructor has stored the enrollment; the loading popup
            // is already shown while waiting.
            while (SemaforoRojo) { await Task.Delay(10); }

            var result = await ViewModel.InicializarDatos();
            if (!result.Success)
            {
                await DisplayAlert(Recursos.Language.ERROR, result.Message, Recursos.Language.Aceptar);

                if (result.Code == ResponseResults.TOKEN_INCORRECT)
                {
                    await CerrarSesion();
                }

                // On failure the page is popped without its controls ever being built; the loading
                // popup is still removed below.
                await Navigation.PopAsync();
            }
            else
            {
                BindingContext = ViewModel;

                // Controls are created only after a successful load, so the pickers used below
                // exist from this point on.
                InitializeComponent();

                CardPicker.ItemsSource = ViewModel.Tarjetas;
                // The handler is attached before the preselection, so setting SelectedItem also
                // passes the stored card's id to the view model; if no card matches,
                // FirstOrDefault gives null and nothing is selected.
                CardPicker.SelectedIndexChanged += OnCardTapped;
                if (ViewModel.IdentificadorTarjeta > 0)
                {
                    CardPicker.SelectedItem = ViewModel.Tarjetas.FirstOrDefault(x => x.Id == ViewModel.IdentificadorTarjeta);
                }

                UniPicker.ItemsSource = ViewModel.EntidadesAsociadas;
                UniPicker.SelectedIndexChanged += OnUniTapped;
                // The associated entity is preselected only when the enrollment has a positive
                // entity id.
                if (ViewModel.MatriculaActual.EntidadAsociadaId > 0)
                {
                    UniPicker.SelectedItem = ViewModel.EntidadesAsociadas.FirstOrDefault(x => x.AssociatedEntityId == ViewModel.EntidadAsociada);
                }

                ViewModel.ConfigurarCabecera(Recursos.Language.Matriculas_EditarSubtitulo, "\uf5de", null);
            }

            await PopupNavigation.Instance.PopAsync(true);
        }

        /// <summary>
        /// Método invocado cuando se toca el combo box.
        /// </summary>
        protected void OnCardTapped(object sender, EventArgs e)
        {
            var pickerSelectedItem = CardPicker.SelectedItem as Tarjeta;

            // The cast gives null when nothing is selected, and that case is ignored.
            if (pickerSelectedItem != null)
            {
                ViewModel.SeleccionarTarjeta(pickerSelectedItem.Id);
            }
        }

        /// <summary>
        /// Método invocado cuando se toca.
        /// </summary>
        protected void OnUniTapped(object sender, EventArgs e)
        {
            var pickerSelected = UniPicker.SelectedItem as EntidadAsociada;

            //Cambia el valor
            if (pickerSelected != null)
            {
                ViewModel.SeleccionarEntidadAsociada(pickerSelected.AssociatedEntityId);
            }
        }

        /// <summary>
        /// Invocado cuando se presiona el botón de guardar.
        /// </summary>
        private async void GuardarBtnClicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PushAsync(new LoadingPage(""), true);
            ViewModelMessage result = await ViewModel.ActualizarMatricula();
            // The popup is closed before either alert is shown.
            await PopupNavigation.Instance.PopAsync(true);
            if (result.Success)
            {
                await DisplayAlert(Recursos.Language.Informacion, Recursos.Language.Mensaje_MatriculaActualizada, Recursos.Language.Aceptar);
                // Subscribers to the "Matriculas" message are notified before this page is popped.
                MessagingCenter.Send<object>(this, "Matriculas");
                await Navigation.PopAsync();
            }
            else
            {
                await DisplayAlert(Recursos.Language.ERROR, result.Message, Recursos.Language.Aceptar);

                // The page stays open after other errors so the user can retry; only an invalid
                // token also closes the session.
                if (result.Code == ResponseResults.TOKEN_INCORRECT)
                {
                    await CerrarSesion();
                }
            }
        }

        /// <summary>
        /// Al desplegar la página.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            SetTitle(Recursos.Language.Matriculas_Titulo);

            // The header is set again every time the page reappears, for example after returning
            // from the terms page.
            if (ViewModel != null)
            {
                ViewModel.ConfigurarCabecera(Recursos.Language.Matriculas_EditarSubtitulo, "\uf5de", null);
            }
        }

        /// <summary>
        /// Muestra los términos y condiciones.
        /// </summary>
        private async void VerTerminos(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new MostrarFichero("TerminosCondiciones", Recursos.Language.Terminos_Titulo));
        }
    }
}

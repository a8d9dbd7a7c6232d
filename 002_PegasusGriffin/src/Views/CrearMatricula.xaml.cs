/*
 * Page for creating an enrollment from a list of cards. The constructor passes the cards and an
 * optional preselected card id to the view model. InicializarFormulario waits until the
 * constructor has finished, loads the view model's data, and only then builds the XAML controls.
 * It also wires the card picker and the entity picker so that each selection is forwarded to the
 * view model. Saving calls the view model and, on success, broadcasts "Matriculas" and "Tarjetas"
 * before leaving the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Pegasus.Griffin.ViewModels;
using Pegasus.Griffin.Models.Entidades;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;
using Pegasus.Griffin.Controls;
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Models.ResponseModels;

namespace Pegasus.Griffin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CrearMatricula : ToolbarPage
    {
        private readonly CrearMatriculaViewModel ViewModel = new CrearMatriculaViewModel();
        private readonly bool tutorial;
        /// <summary>
        /// Starts true and is cleared as the last step of the constructor body, so initialization
        /// that begins earlier waits until Tarjetas and IdentificadorTarjeta are set.
        /// </summary>
        private bool SemaforoRojo = true;
        public CrearMatricula(List<Tarjeta> tarjetas, long tarjetaId = -1, bool tutorial = false)
        {
            ViewModel.Tarjetas = tarjetas;

            // -1 is the default meaning no card is preselected, so the view model keeps its own
            // IdentificadorTarjeta.
            if (tarjetaId != -1)
            {
                ViewModel.IdentificadorTarjeta = tarjetaId;
            }
            
            SemaforoRojo = false;
            this.tutorial = tutorial;
        }
        protected override async void InicializarFormulario()
        {
            // Polls every 10 ms until the constructor has set SemaforoRojo to false.
            while (SemaforoRojo)
            {
                await Task.Delay(10);
            }

            ViewModelMessage result = await ViewModel.InicializarDatos();
            if (!result.Success)
            {
                await DisplayAlert(Recursos.Language.ERROR, result.Message, Recursos.Language.Aceptar);
                // After an expired or invalid token, the session is closed before the page is
                // popped.
                if (result.Code == ResponseResults.TOKEN_INCORRECT)
                {
                    await CerrarSesion();
                }
                await Navigation.PopAsync();
                return;
            }

            BindingContext = ViewModel;
            // Controls are created only after the data loaded successfully; on failure the page is
            // popped without ever building them.
            InitializeComponent();

            CardPicker.ItemsSource = ViewModel.Tarjetas;
            // The handler is attached before the preselection below, so setting SelectedItem also
            // runs OnCardTapped. For example, tarjetaId 5 selects the card with Id 5, which calls
            // SeleccionarTarjeta(5). If no card matches, FirstOrDefault gives null and the handler
            // skips it.
            CardPicker.SelectedIndexChanged += OnCardTapped;

            if (ViewModel.IdentificadorTarjeta > 0)
            {
                CardPicker.SelectedItem = ViewModel.Tarjetas.FirstOrDefault(x => x.Id == ViewModel.IdentificadorTarjeta);
            }

            UniPicker.ItemsSource = ViewModel.EntidadesAsociadas;
            UniPicker.SelectedIndexChanged += OnUniTapped;

            if (ViewModel.EntidadAsociada > 0)
            {
                UniPicker.SelectedItem = ViewModel.EntidadesAsociadas.FirstOrDefault(x => x.AssociatedEntityId == ViewModel.EntidadAsociada);
            }

            ViewModel.ConfigurarCabecera(Recursos.Language.Matriculas_Subtitulo, "\uF5DE", null);

            if (tutorial)
            {
                await DisplayAlert(Recursos.Language.Informacion, Recursos.Language.Mensaje_TutorialMatriculas, Recursos.Language.Aceptar);
            }
        }

        protected void OnCardTapped(object sender, EventArgs e)
        {
            var item = CardPicker.SelectedItem as Tarjeta;

            if (item != null)
            {
                ViewModel.SeleccionarTarjeta(item.Id);
            }
        }

        protected void OnUniTapped(object sender, EventArgs e)
        {
            var item = UniPicker.SelectedItem as EntidadAsociada;

            if (item != null)
            {
                ViewModel.SeleccionarEntidadAsociada(item.AssociatedEntityId);
            }
        }

        async void GuardarBtnClicked(object sender, EventArgs e)
        {
            // The loading popup is removed whatever the result, before any alert is shown.
            await PopupNavigation.Instance.PushAsync(new LoadingPage(""), true);
            ViewModelMessage result = await ViewModel.CrearMatricula();
            await PopupNavigation.Instance.PopAsync(true);

            if (result.Success)
            {
                await DisplayAlert(Recursos.Language.Informacion, Recursos.Language.Mensaje_MatriculaAgregada, Recursos.Language.Aceptar);
                // Lets subscribers to these messages refresh both enrollment and card lists.
                MessagingCenter.Send<object>(this, "Matriculas");
                MessagingCenter.Send<object>(this, "Tarjetas");
                await Navigation.PopAsync();
            }
            else
            {
                await DisplayAlert(Recursos.Language.ERROR, result.Message, Recursos.Language.Aceptar);

                if (result.Code == ResponseResults.TOKEN_INCORRECT)
                {
                    await CerrarSesion();
                }
                else if (result.Code != ResponseResults.FIELD_INCORRECT)
                {
                    await Navigation.PopAsync();
                }
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            SetTitle(Recursos.Language.Matriculas_Titulo);

            // Restores the header each time the page reappears, for example after returning from
            // the terms page.
            if (ViewModel != null) ViewModel.ConfigurarCabecera(Recursos.Language.Matriculas_Subtitulo, "\uF5DE", null);
        }

        async void VerTerminos(object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(new MostrarFichero("TerminosCondiciones", Recursos.Language.Terminos_Titulo));
        }
    }
}

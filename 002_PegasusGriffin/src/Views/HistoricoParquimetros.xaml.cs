/*
 * Shows a paged, searchable list of parking-meter transits held by HistoricoParquimetrosViewModel,
 * with a loading popup around each data call. Initialization loads the data before building the
 * page. On failure it shows the error, calls CerrarSesion when the code is TOKEN_INCORRECT, and
 * pops the page. On success it binds the view model, builds the XAML and wires row selection.
 * Opening an expandable row subscribes to "Transits" so the list reloads on that message, and
 * OnAppearing drops that subscription again.
 */
using System;
using Pegasus.Griffin.Controls;
using Pegasus.Griffin.Recursos;
using Pegasus.Griffin.ViewModels;
using Pegasus.Griffin.Models;

using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pegasus.Griffin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HistoricoParquimetros : ToolbarPage
    {
        //----------------------------------------------------------------------
        private HistoricoParquimetrosViewModel ViewModel = new HistoricoParquimetrosViewModel();

        public HistoricoParquimetros()
        {
        }

        //----------------------------------------------------------------------
        protected override async void InicializarFormulario()
        {
            // The popup is pushed once here and popped once at the end of both branches, so every
            // path through this method reaches the final PopAsync.
            await PopupNavigation.Instance.PushAsync(new LoadingPage(""), true);

            ViewModelMessage Result = await ViewModel.InicializarDatos();

            if (!Result.Success)
            {
                await DisplayAlert(Language.ERROR, Result.Message, Language.Aceptar);

                if (Result.Code == Models.ResponseModels.ResponseResults.TOKEN_INCORRECT)
                {
                    await CerrarSesion();
                }

                await Navigation.PopAsync();
            }
            else
            {
                BindingContext = ViewModel;

                // MovementsView only exists after InitializeComponent, so the list source and the
                // selection handler are set after this call.
                InitializeComponent();

                MovementsView.ItemsSource = ViewModel.Transitos;
                MovementsView.ItemSelected += Ampliar;

                ViewModel.ConfigurarCabecera(Language.Historico_SubtituloParquimetros, "\uF1DA", null);
            }

            await PopupNavigation.Instance.PopAsync(true);
        }

        //----------------------------------------------------------------------
        protected void Ampliar(Object sender, EventArgs e)
        {
            // Only TransitoParquimetro rows marked Ampliable open the detail page; any other
            // selection is just cleared.
            if (MovementsView.SelectedItem is TransitoParquimetro Selected)
            {
                if (Selected.Ampliable)
                {
                    Navigation.PushAsync(new AmpliarParquimetro(Selected));
                    // The subscription lets the detail page ask this page to reload its transits
                    // through ActualizarTransitos.
                    MessagingCenter.Subscribe<Object>(this, "Transits", ActualizarTransitos);
                }
            }

            // Clearing the selection lets the same row be tapped again. The reset raises
            // ItemSelected once more, but with a null item the type check fails and nothing opens.
            MovementsView.SelectedItem = null;
        }

        //----------------------------------------------------------------------
        protected void BuscarTransitos(Object sender, EventArgs e)
        {
            // Serves both the search control and the "Transits" message, which is why the sender
            // argument goes unused.
            ActualizarTransitos(sender);
        }

        //----------------------------------------------------------------------
        protected async void ActualizarTransitos(Object sender)
        {
            await PopupNavigation.Instance.PushAsync(new LoadingPage(""), true);

            await ViewModel.BuscarTransitos();

            await PopupNavigation.Instance.PopAsync(true);
        }

        //----------------------------------------------------------------------
        protected async void PaginaSiguiente(Object sender, EventArgs e)
        {
            // Paging is left to the view model; the popup covers the fetch.
            await PopupNavigation.Instance.PushAsync(new LoadingPage(""), true);

            await ViewModel.PaginaSiguiente();

            await PopupNavigation.Instance.PopAsync(true);
        }

        //----------------------------------------------------------------------
        protected async void PaginaAnterior(Object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PushAsync(new LoadingPage(""), true);

            await ViewModel.PaginaAnterior();

            await PopupNavigation.Instance.PopAsync(true);
        }

        //----------------------------------------------------------------------
        protected override void OnAppearing()
        {
            base.OnAppearing();
            SetTitle(Language.Historico_TituloParquimetros);
            // The detail page sends "Transits" before closing; back here the subscription ends.
            MessagingCenter.Unsubscribe<Object>(this, "Transits");

            // The header is reapplied each time the page reappears, for example after returning
            // from the detail page.
            if (ViewModel != null)
            {
                ViewModel.ConfigurarCabecera(Language.Historico_SubtituloParquimetros, "\uF1DA", null);
            }
        }
    }
}

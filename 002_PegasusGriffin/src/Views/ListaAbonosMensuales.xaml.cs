/*
 * Shows a list of monthly pass contracts that can be filtered by car park and paged through, with
 * the view model doing the data work. Data is loaded once when the form is initialised, and only
 * on success are the XAML controls built and wired to the view model's collections. Picking a car
 * park reloads the contracts for it, the paging buttons move through the results, and tapping a
 * contract opens the purchase page unless it is out of stock. Each load is wrapped in a loading
 * popup that is closed afterwards.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Pegasus.Griffin.Controls;
using Pegasus.Griffin.Recursos;
using Pegasus.Griffin.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pegasus.Griffin.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ListaAbonosMensuales : ToolbarPage
	{
        /// <summary>
        /// Created with the page, so it exists before the first call to InicializarFormulario or
        /// OnAppearing.
        /// </summary>
        private TiendaAbonosViewModel ViewModel = new TiendaAbonosViewModel();

        /// <summary>
        /// InitializeComponent runs only after data loads successfully, so on failure the controls
        /// are never built and the page is removed instead.
        /// </summary>
        protected override async void InicializarFormulario()
        {
            await PopupNavigation.Instance.PushAsync(new LoadingPage(""));

            var result = await ViewModel.InicializarDatos();

            if (!result.Success)
            {
                await DisplayAlert(Language.ERROR, result.Message, Language.Aceptar);

                // A rejected token also ends the session before the page is closed.
                if(result.Code == Models.ResponseModels.ResponseResults.TOKEN_INCORRECT)
                {
                    await CerrarSesion();
                }

                await Navigation.PopAsync();
            }
            else
            {
                BindingContext = ViewModel;
                InitializeComponent();

                ContratosView.ItemsSource = ViewModel.Contratos;
                ContratosView.ItemTapped += ContractItemClicked;

                ParkPicker.ItemsSource = ViewModel.Aparcamientos;
                ParkPicker.SelectedIndexChanged += OnPickerSelectedIndexChanged;

                ViewModel.ConfigurarCabecera(
                    Language.Contratos_SubtituloAbonos,
                    "\uF073",
                    null);
            }

            // Reached on both branches, so the popup pushed at the start is always dismissed.
            await PopupNavigation.Instance.PopAsync();
        }

        public void ContractItemClicked(object sender, EventArgs e)
        {
            var contrato = (TipoContrato)ContratosView.SelectedItem;

            if(!contrato.FueraDeStock)
            {
                Navigation.PushAsync(new ComprarAbonoMensual(contrato));
            }
            else
            {
                DisplayAlert(
                    Language.Atencion,
                    Language.ERROR_ContratoAgotado,
                    Language.Aceptar);
            }

            // Clearing the selection removes the highlight from the tapped row.
            ContratosView.SelectedItem = null;
        }

        protected async void OnPickerSelectedIndexChanged(object s, EventArgs e)
        {
            var picker = s as Xamarin.Forms.Picker;

            if (picker != null)
            {
                var selectedItem = picker.SelectedItem as AparcamientoSimplificado;

                if (selectedItem != null)
                {
                    // Reloads the contracts for the chosen car park's Id.
                    await ViewModel.BuscarContratos(selectedItem.Id);
                }
            }
        }

        protected async void PaginaSiguiente (object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PushAsync(new LoadingPage(""));

            await ViewModel.PaginaSiguiente();

            await PopupNavigation.Instance.PopAsync();
        }

        protected async void PaginaAnterior(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PushAsync(new LoadingPage(""));

            await ViewModel.PaginaAnterior();

            await PopupNavigation.Instance.PopAsync();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            SetTitle(Language.Contratos_TituloAbonos);

            // The header is set again each time the page reappears.
            if (ViewModel != null)
            {
                ViewModel.ConfigurarCabecera(
                    Language.Contratos_SubtituloAbonos,
                    "\uF073",
                    null);
            }
        }
    }
}

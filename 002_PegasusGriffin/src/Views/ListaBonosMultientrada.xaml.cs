/*
 * Lists the contract types for sale in a car park chosen in a picker, and opens the purchase page
 * for one that is in stock. ToolbarPage's constructor calls InicializarFormulario, which loads the
 * view model's data behind a loading popup. Only on success does it build the XAML and wire up the
 * list and the picker; on failure the page closes. Changing the picker reloads the contracts for
 * that car park, and OnAppearing sets the title and header each time the page shows.
 */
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
	public partial class ListaBonosMultientrada : ToolbarPage
	{
        /// <summary>
        /// Field initializers run before the base ToolbarPage constructor, so the view model
        /// already exists when that constructor calls InicializarFormulario.
        /// </summary>
        private TiendaBonosViewModel ViewModel = new TiendaBonosViewModel();

        /// <summary>
        /// Because this is async void, the constructor's call returns at the first await; the
        /// controls are built later, once loading has finished.
        /// </summary>
        protected override async void InicializarFormulario()
        {
            await PopupNavigation.Instance.PushAsync(new LoadingPage(""));

            var result = await ViewModel.InicializarDatos();

            if (!result.Success)
            {
                await DisplayAlert(Language.ERROR, result.Message, Language.Aceptar);

                if(result.Code == Models.ResponseModels.ResponseResults.TOKEN_INCORRECT)
                {
                    await CerrarSesion();
                }

                // Any failure closes the page, whether or not the session was closed first.
                await Navigation.PopAsync();
            }
            else
            {
                // The binding context is set first so that the XAML's bindings resolve against the
                // view model; ContratosView and ParkPicker exist only after InitializeComponent.
                BindingContext = ViewModel;
                InitializeComponent();

                // Further pages are appended by the list itself (LoadMore) as its last row appears.
                ContratosView.ItemsSource = ViewModel.Contratos;
                ContratosView.ItemTapped += ContractItemClicked;

                ParkPicker.ItemsSource = ViewModel.Aparcamientos;
                ParkPicker.SelectedIndexChanged += OnPickerSelectedIndexChanged;

                ViewModel.ConfigurarCabecera(
                    Language.Contratos_SubtituloBonos,
                    "\uF073",
                    null);
            }

            await PopupNavigation.Instance.PopAsync();
        }

        public void ContractItemClicked(object sender, EventArgs e)
        {
            var contrato = (TipoContrato)ContratosView.SelectedItem;

            if(!contrato.FueraDeStock)
            {
                Navigation.PushAsync(new ComprarBonoMultientrada(contrato));
            }
            else
            {
                DisplayAlert(
                    Language.Atencion,
                    Language.ERROR_ContratoAgotado,
                    Language.Aceptar);
            }

            // Clearing the selection drops the row's highlight, so the row does not stay selected.
            ContratosView.SelectedItem = null;
        }

        protected async void OnPickerSelectedIndexChanged(object s, EventArgs e)
        {
            var picker = s as Xamarin.Forms.Picker;

            if (picker != null)
            {
                // This is null when nothing is selected (index -1), and then no search runs.
                var selectedItem = picker.SelectedItem as AparcamientoSimplificado;

                if (selectedItem != null)
                {
                    // The view model's Loading flag shows the activity indicator meanwhile.
                    await ViewModel.BuscarContratos(selectedItem.Id);
                }
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            SetTitle(Language.Contratos_TituloBonos);

            if (ViewModel != null)
            {
                ViewModel.ConfigurarCabecera(
                    Language.Contratos_SubtituloBonos,
                    "\uF073",
                    null);
            }
        }
    }
}

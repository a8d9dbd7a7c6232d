/*
 * Shows the client's cards and lets the user open, add or delete one. InicializarFormulario loads
 * the data behind a loading popup. On failure it shows the error, closes the session if the token
 * was rejected, and leaves the page. On success it binds the list. Once it has finished, each
 * OnAppearing calls UpdateTable. UpdateTable compares card ids from before and after the refresh
 * to find a newly added card. A one-shot "Tarjetas" message subscription refreshes the table again
 * after a detail page or popup has changed the cards.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Pegasus.Griffin.Controls;
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Recursos;
using Pegasus.Griffin.ViewModels;
using Pegasus.Griffin.Models.ResponseModels;

namespace Pegasus.Griffin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class MenuTarjetas : ToolbarPage
    {
        /// <summary>
        /// Created with the page, so it is never null in OnAppearing. It is both the binding
        /// context and the source of the card list.
        /// </summary>
        private TarjetasViewModel ViewModel = new TarjetasViewModel();

        /// <summary>
        /// Set only at the end of InicializarFormulario, on both the success and failure paths.
        /// OnAppearing refreshes only after it is set, so the first appearance does not reload
        /// alongside the initial load.
        /// </summary>
        bool initialized;
        /// <summary>
        /// While true, a successful load moves straight on to card creation. UpdateTable clears it
        /// once data exists, so the step to MenuMatriculas happens at most once.
        /// </summary>
        bool tutorial;

        public MenuTarjetas(bool tutorial = false)
        {
            this.tutorial = tutorial;
        }

        protected async override void InicializarFormulario()
        {
            // The loading popup is removed further down on both branches, after the error handling
            // or the binding.
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new LoadingPage(""), true);
            ViewModelMessage result = await ViewModel.InicializarDatos();
            if (!result.Success)
            {
                await DisplayAlert(Language.ERROR, result.Message, Language.Aceptar);
                if (result.Code == ResponseResults.TOKEN_INCORRECT)
                {
                    await CerrarSesion();
                }
                await this.Navigation.PopAsync();
            }
            else
            {
                // The binding context and XAML are set up only when loading succeeds, so CardsView
                // exists only on that path.
                BindingContext = ViewModel;
                InitializeComponent();
                CardsView.ItemsSource = ViewModel.TarjetasCliente;
                CardsView.ItemTapped += TarjetaItemClicked;
                if (ViewModel.TarjetasCliente.Count > 0)
                {
                    // This only ever sets the flag to true; the delete handler is what clears it.
                    VariablesPersistentes.EscribirBooleano("TieneTarjetas", true);
                    await VariablesPersistentes.GuardarCambios();
                }
            }
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
            if (tutorial && result.Success)
            {
                // Pushed after the loading popup is gone, so the new page is not covered by it.
                await this.Navigation.PushAsync(new CrearTarjetaHpp(tutorial));
            }
            initialized = true;
        }

        public void CrearClicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new CrearTarjetaHpp(false));
        }

        protected async void OnCardsChanged(object s)
        {
            // Unsubscribing first makes each subscription fire a single refresh.
            MessagingCenter.Unsubscribe<object>(this, "Tarjetas");
            await ViewModel.ActualizarTabla();
        }

        public void TarjetaItemClicked(object sender, EventArgs e)
        {
            var item = CardsView.SelectedItem as Tarjeta;
            if(item != null)
            {
                // The subscription is added when the detail page opens, so changes made there
                // refresh this list.
                Navigation.PushAsync(new InfoTarjeta(ViewModel.TarjetasCliente.ToList(), item));
                MessagingCenter.Subscribe<object>(this, "Tarjetas", OnCardsChanged);
            }
            // Clearing the selection lets the same card be tapped again.
            CardsView.SelectedItem = null;
        }

        public async void DeleteClicked(object sender, EventArgs e)
        {
            var control = sender as IndexLabel;
            if (control != null)
            {
                // The card is found by the IndexId carried on the tapped label so its text can
                // appear in the confirmation.
                bool resultado = await DisplayAlert(Language.Atencion, String.Format(Language.Mensaje_BorrarTarjetaConfirmacion, ViewModel.TarjetasCliente.Where(x => x.Id == control.IndexId).FirstOrDefault().ToString()), Language.Si, Language.No);
                if (resultado)
                {
                    ViewModelMessage result = await ViewModel.EliminarTarjeta((int)control.IndexId); 
                    if (result.Success)
                    {
                        await DisplayAlert(Language.Informacion, Language.Mensaje_TarjetaEliminada, Language.Aceptar);
                        // The flag is recomputed from what remains, e.g. deleting the only card
                        // writes false.
                        VariablesPersistentes.EscribirBooleano("TieneTarjetas", ViewModel.TarjetasCliente.Count > 0);
                        await VariablesPersistentes.GuardarCambios();
                    }
                    else
                    {
                        await DisplayAlert(Language.ERROR, result.Message, Language.Aceptar);
                    }
                }
            }
        }

        protected async void UpdateTable()
        {
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new LoadingPage(""), true);
            // Snapshot of ids before the refresh. For example, ids [3,5] before and [3,5,8] after
            // give 2 < 3, so card 8 is treated as new.
            var cards = ViewModel.TarjetasCliente.Select(x => x.Id).ToList();
            ViewModelMessage result = await ViewModel.ActualizarTabla();
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
            if (result.Success)
            {
                if (tutorial && !ViewModel.NoData)
                {
                    tutorial = false;
                    await this.Navigation.PushAsync(new MenuMatriculas(true));
                }
                if(cards.Count < ViewModel.TarjetasCliente.Count)
                {
                    Tarjeta newCard = ViewModel.TarjetasCliente.Where(x => !cards.Contains(x.Id)).FirstOrDefault();
                    // The plate-assignment popup is offered only when the view model reports
                    // plates.
                    if(newCard != null && ViewModel.HasPlates)
                    {
                        MessagingCenter.Subscribe<object>(this, "Tarjetas", OnCardsChanged);
                        await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new AsignarMatriculasATarjetaNueva(newCard.Id, newCard.Numero), true);
                    }
                }
            }
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            Thickness safeArea = On<iOS>().SafeAreaInsets();
            // The bottom inset is zeroed, so only the top and side safe areas pad the page.
            safeArea.Bottom = 0;
            Padding = safeArea;
            SetTitle(Language.MenuTarjetas_Titulo);
            if(ViewModel != null && initialized)
            {
                UpdateTable();
            }
        }
    }
}

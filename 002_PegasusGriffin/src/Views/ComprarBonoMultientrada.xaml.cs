/*
 * Loads the data for buying a multi-entry pass for one contract, lets the user pick a Matricula,
 * and pays in two view-model steps. The constructor stores the contract in the shared
 * ComprarBonoViewModel and clears SemaforoRojo. InicializarFormulario waits on that flag, loads
 * the data, and only then binds and builds the XAML. Purchase shows a loading popup around each
 * step, and any failure with TOKEN_INCORRECT signs the user out. On success it sends "Bono"
 * through MessagingCenter and leaves the page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Pegasus.Griffin.ViewModels;
using Pegasus.Griffin.Controls;
using System.Threading.Tasks;
using Pegasus.Griffin.Recursos;
using System;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Pages;

namespace Pegasus.Griffin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ComprarBonoMultientrada : ToolbarPage
    {
        /// <summary>
        /// Shared by every handler: it holds the contract, the picker's list and the chosen
        /// Matricula id that the purchase steps use.
        /// </summary>
        ComprarBonoViewModel ViewModel = new ComprarBonoViewModel();

        /// <summary>
        /// Starts true from the field initializer and is cleared only at the end of the
        /// constructor, so it marks whether ContratoActual has been set.
        /// </summary>
        private bool SemaforoRojo = true;

        public ComprarBonoMultientrada(TipoContrato contrato)
        {
            ViewModel.ContratoActual = contrato;
            SemaforoRojo = false;
        }

        protected override async void InicializarFormulario()
        {
            await PopupNavigation.Instance.PushAsync(new LoadingPage(""), true);

            // If this runs before the constructor body has set the contract, it polls every 10 ms
            // until SemaforoRojo is cleared, so InicializarDatos does not start without a
            // contract.
            while (SemaforoRojo)
            {
                await Task.Delay(10);
            }

            var result = await ViewModel.InicializarDatos();
            // On failure the XAML is never built: the alert shows, a bad token ends the session,
            // and the page is popped.
            if (!result.Success)
            {
                await DisplayAlert(Pegasus.Griffin.Recursos.Language.ERROR, result.Message, Pegasus.Griffin.Recursos.Language.Aceptar);
                if (result.Code == Models.ResponseModels.ResponseResults.TOKEN_INCORRECT)
                {
                    await CerrarSesion();
                }
                await Navigation.PopAsync();

            }
            else
            {
                // The binding context is set before InitializeComponent so the XAML bindings
                // resolve against the loaded data.
                BindingContext = ViewModel;
                InitializeComponent();
                ViewModel.ConfigurarCabecera(ViewModel.ContratoActual.Nombre, "\uF073", null);
                MatriculasPicker.ItemsSource = ViewModel.Matriculas;

                // From here on, each pick is copied into ViewModel.Matricula.
                MatriculasPicker.SelectedIndexChanged += OnPickerSelectedIndexChanged;
            }

            // Runs on both paths and closes the loading popup pushed at the start.
            await PopupNavigation.Instance.PopAsync(true);
        }

        async void VerAparcamientos(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PushAsync(new PopupListaAparcamientos(ViewModel.Aparcamientos), true);
        }

        async void PagarContrato(object sender, EventArgs e)
        {
            // Disabled for the whole purchase so a second tap cannot start a parallel payment;
            // every path below turns it back on.
            ComprarBtn.IsEnabled = false;
            LoadingPage loadingScreen = new LoadingPage(Language.Contrato_ComprarInfo1);
            await PopupNavigation.Instance.PushAsync(loadingScreen, true);

            var result = await ViewModel.ComprarContratoPaso1();
            // Closed before any alert so the alert is not hidden behind it; it comes back for step two.
            await PopupNavigation.Instance.PopAsync(true);
            bool canBuy = false;
            if (!result.Success)
            {
                await DisplayAlert(Language.ERROR, result.Message, Language.Aceptar);
                if (result.Code == Models.ResponseModels.ResponseResults.TOKEN_INCORRECT)
                {
                    await CerrarSesion();
                }
            }
            else if (!String.IsNullOrEmpty(result.Message))
            {
                canBuy = await DisplayAlert(Language.Atencion, result.Message, Language.Si, Language.No);
            }
            else
            {
                canBuy = true;
            }

            

            if (canBuy)
            {
                // The same loading popup instance is shown again with the step-two message.
                await PopupNavigation.Instance.PushAsync(loadingScreen, true);
                loadingScreen.UpdateMessage(Language.Contrato_ComprarInfo2);

                result = await ViewModel.ComprarContratoPaso2();

                await PopupNavigation.Instance.PopAsync(true);

                if (result.Success)
                {
                    await DisplayAlert(Language.Informacion, Language.Mensaje_BonoComprado, Language.Aceptar);
                    // Subscribers to "Bono" learn that a pass was bought before this page is
                    // popped.
                    MessagingCenter.Send<object>(this, "Bono");
                    await Navigation.PopAsync();
                }
                else
                {
                    await DisplayAlert(Language.ERROR, result.Message, Language.Aceptar);
                    if (result.Code == Models.ResponseModels.ResponseResults.TOKEN_INCORRECT)
                    {
                        await CerrarSesion();
                    }
                }

                ComprarBtn.IsEnabled = true;
            }
            else
            {
                ComprarBtn.IsEnabled = true;
            }
        }

        void OnPickerSelectedIndexChanged(object sender, EventArgs e)
        {
            var picker = sender as Xamarin.Forms.Picker;

            // Senders that are not a Picker, and selections that are not a Matricula, are ignored,
            // which leaves the previous id in place.
            if (picker != null)
            {
                var matricula = picker.SelectedItem as Matricula;

                if (matricula != null)
                {
                    ViewModel.Matricula = matricula.Id;
                }
            }
        }

        async void VerTerminos(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new MostrarFichero("TextoMultientradas", Language.TerminosBono_Titulo));
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            SetTitle(Language.Contrato_BonoTitulo);
            // Reapplies the title and header each time the page shows, such as after returning
            // from the terms page.
            if (ViewModel != null)
            {
                ViewModel.ConfigurarCabecera(ViewModel.ContratoActual.Nombre, "\uF073", null);
            }
        }
    }
}

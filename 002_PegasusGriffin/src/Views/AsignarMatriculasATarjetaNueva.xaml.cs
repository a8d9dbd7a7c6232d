/*
 * Lists the view model's MatriculasCliente under the given card number and, once confirmed,
 * assigns them to the card with the given id. Loading starts from the constructor and is not
 * awaited. A failed load closes every popup. Confirming reports the result message and, on
 * success, notifies "Tarjetas" subscribers.
 */
using Pegasus.Griffin.Controls;
using Pegasus.Griffin.ViewModels;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pegasus.Griffin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AsignarMatriculasATarjetaNueva
    {
        readonly long TarjetaId;
        readonly string NumeroTarjeta;

        AsignarMatriculaTarjetaViewModel ViewModel = new AsignarMatriculaTarjetaViewModel();

        public AsignarMatriculasATarjetaNueva(long tarjetaId, string numero)
        {
            TarjetaId = tarjetaId;
            NumeroTarjeta = numero;

            // The constructor returns before the data arrives, leaving no BindingContext or
            // controls until the load succeeds.
            InicializarFormulario();
        }

        protected async void InicializarFormulario() 
        {
            var result = await ViewModel.InicializarDatos();
            if (!result.Success)
            {
                await PopupNavigation.Instance.PopAllAsync();
                return;
            }

            ViewModel.NumeroTarjeta = NumeroTarjeta;
            BindingContext = ViewModel;
            // Controls are built only after a successful load, so PlatesView can be referenced
            // only from here on.
            InitializeComponent();
            PlatesView.ItemsSource = ViewModel.MatriculasCliente;
        }

        protected void OnNo(object s, EventArgs e)
        {
            PopupNavigation.Instance.PopAsync();
        }

        protected async void OnYes(object s, EventArgs e)
        {
            await PopupNavigation.Instance.PushAsync(new LoadingPage(""));

            var result = await ViewModel.AsignarMatriculas(TarjetaId);

            // Removes the loading popup pushed above before any alert is shown.
            await PopupNavigation.Instance.PopAsync();

            if (result.Success)
            {
                await DisplayAlert(Recursos.Language.Informacion, result.ResultMessage, Recursos.Language.Aceptar);
                MessagingCenter.Send<object>(this, "Tarjetas");
                // Runs after the loading popup is gone, so it removes the next popup on the stack.
                await PopupNavigation.Instance.PopAsync();
            }
            else
            {
                await DisplayAlert(Recursos.Language.ERROR, result.ResultMessage, Recursos.Language.Aceptar);
            }
        }
    }
}

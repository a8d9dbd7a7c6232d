/*
 * Shows a country list behind a loading popup until the view model's data loads; choosing a
 * country hands it to the view model and opens Principal.
 */
using System;
using Pegasus.Griffin.Controls;
using Pegasus.Griffin.ViewModels;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Pegasus.Griffin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SeleccionarPais : ContentPage
    {
        private SeleccionarPaisViewModel ViewModel = new SeleccionarPaisViewModel();
        public SeleccionarPais()
        {
            InicializarFormulario();
        }

        /// <summary>
        /// Called without await from the constructor, so the page appears before loading ends;
        /// PaisesList exists only after InitializeComponent.
        /// </summary>
        private async void InicializarFormulario()
        {
            await PopupNavigation.Instance.PushAsync(new MainLoadingPage());
            
            await ViewModel.InicializarDatos();

            NavigationPage.SetHasNavigationBar(this, false);
            BindingContext = ViewModel;
            InitializeComponent();
            PaisesList.ItemsSource = ViewModel.Paises;
            PaisesList.ItemSelected += Seleccionar;
            await PopupNavigation.Instance.PopAsync();
        }



        protected void Seleccionar(object sender, EventArgs e)
        {
            var paisSeleccionado = PaisesList.SelectedItem as PaisEVTEREN;
            if (paisSeleccionado != null)
            {
                // Clearing the selection re-raises ItemSelected with null, which the check above
                // skips, and allows reselecting the same country.
                PaisesList.SelectedItem = null;
                ViewModel.SeleccionarPais(paisSeleccionado);

                Navigation.PushAsync(new Principal());
            }
        }
    }
}

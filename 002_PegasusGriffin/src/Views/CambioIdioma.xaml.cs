/*
 * Shows a popup that loads the language data through the view model and, only if that load
 * succeeds, binds the view model, builds the XAML controls and fills the language picker. Picking
 * a language stores it in the view model, applies it and closes the popup, while Exit closes it
 * with no change.
 */
using System;

using Pegasus.Griffin.Controls;
using Pegasus.Griffin.ViewModels;

using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pegasus.Griffin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CambioIdioma : PopupPage
    {
        IdiomaViewModel ViewModel = new IdiomaViewModel();
		public CambioIdioma ()
		{
            InicializarFormulario();
        }

        /// <summary>
        /// Runs as async void from the constructor; if InicializarDatos reports failure,
        /// InitializeComponent never runs and the page's controls are never created.
        /// </summary>
        public async void InicializarFormulario()
        {
            Models.ViewModelMessage response = await ViewModel.InicializarDatos();

            if (response.Success)
            {
                BindingContext = ViewModel;
                InitializeComponent();
                IdiomaBox.ItemsSource = ViewModel.IdiomasDisponibles;
                IdiomaBox.SelectedItem = ViewModel.IdiomaSeleccionado;
                // Subscribed after setting SelectedItem, so the initial selection does not count
                // as a change and close the popup at once.
                IdiomaBox.SelectedIndexChanged += SeleccionarIdioma;
            }
        }

        protected void Exit(object s, EventArgs e)
        {
            Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
        }

        protected void SeleccionarIdioma(object sender, EventArgs e)
        {
            // The as-cast gives null when nothing is selected, and then the handler does nothing.
            Idioma idioma = IdiomaBox.SelectedItem as Idioma;
            if(idioma != null)
            {
                ViewModel.IdiomaSeleccionado = idioma;
                ViewModel.ActualizarIdioma();
                Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
            }
        }
    }
}

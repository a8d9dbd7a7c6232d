/*
 * Menu page for loaders that leads to the new-load, current-load and my-loads screens. Its view
 * model is created with the page and bound before the XAML loads. Starting a new load first shows
 * a loading popup while the view model checks for plates in the parking, and it only navigates on
 * success.
 */
using Pegasus.Griffin.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;
using Pegasus.Griffin.Controls;
using Pegasus.Griffin.Recursos;

namespace Pegasus.Griffin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuCargadores : ToolbarPage
    {
        /// <summary>
        /// One view model instance lives as long as the page and serves both the bindings and the
        /// handlers.
        /// </summary>
        private MenuCargadoresViewModel ViewModel = new MenuCargadoresViewModel();

        public MenuCargadores()
        {
        }

        protected override void InicializarFormulario()
        {
            // Assigning the context before InitializeComponent lets the elements it creates
            // inherit the view model.
            BindingContext = ViewModel;
            InitializeComponent();
            SetTitle(Language.MenuCargadores_Titulo);
        }

        protected async void NuevaCarga(object s, System.EventArgs e)
        {
			await PopupNavigation.Instance.PushAsync(new LoadingPage(""), true);
            var hasPlates = await ViewModel.TieneMatriculasEnParking();
            // The popup is removed before branching, so neither the next page nor the alert
            // appears beneath it.
            await PopupNavigation.Instance.PopAsync(true);
            if (hasPlates.Success)
            {
                await Navigation.PushAsync(new NuevaCarga());
            }
            else
            {
                // On failure, the view model's message is shown and no page is pushed.
                await DisplayAlert(
                    Language.ERROR,
                    hasPlates.Message,
                    Language.Aceptar
                );
            }
        }

        protected void CargaActual(object s, System.EventArgs e)
        {
            // Not awaited, so the handler returns before navigation completes.
            Navigation.PushAsync(new CargaActual());
        }

        protected void MisCargas(object s, System.EventArgs e)
        {
            Navigation.PushAsync(new MisCargas());
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            var inset = On<iOS>().SafeAreaInsets();
            // Only the bottom inset is dropped, so on iOS the content stays clear of the top and
            // side safe areas but reaches the bottom edge.
            inset.Bottom = 0;
            Padding = inset;
            SetTitle(Language.MenuCargadores_Titulo);
        }
    }
}

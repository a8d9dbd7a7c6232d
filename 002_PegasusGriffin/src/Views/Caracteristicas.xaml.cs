/*
 * Shows a parking's list of services. The constructor stores the parking in the view model and
 * opens the Semaforo flag; InicializarFormulario waits for that flag, loads data, binds, builds
 * the XAML and fills the list; OnAppearing reapplies the title and header.
 */
using Pegasus.Griffin.Controls;
using Pegasus.Griffin.Recursos;
using Pegasus.Griffin.ViewModels;
using Rg.Plugins.Popup.Pages;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Pegasus.Griffin.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Caracteristicas : ToolbarPage
    {
        bool Semaforo;

        CaracteristicasViewModel ViewModel = new CaracteristicasViewModel();

        public Caracteristicas(Aparcamiento a)
        {
            ViewModel.Aparcamiento = a;
            Semaforo = true;
        }

        protected override async void InicializarFormulario()
        {
            // Polls every 10 ms until the constructor has stored the parking, so loading never
            // starts without it.
            while (!Semaforo)
                await Task.Delay(10);

            await ViewModel.InicializarDatos();
            BindingContext = ViewModel;
            InitializeComponent();
            ViewModel.ConfigurarCabecera(ViewModel.Aparcamiento.Nombre, "\xf540");
            // ServicesView exists only after InitializeComponent, so this must come after it.
            ServicesView.ItemsSource = ViewModel.Aparcamiento.Caracteristicas;
        }

        private void DeSelect(object sender, System.EventArgs e)
        {
            // Clearing the selection leaves no row shown as selected.
            ServicesView.SelectedItem = null;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            SetTitle(Language.Servicios_Titulo);

            // Reapplies the header each time the page appears.
            if (ViewModel != null)
                ViewModel.ConfigurarCabecera(ViewModel.Aparcamiento.Nombre, "\xf540");
        }
    }
}

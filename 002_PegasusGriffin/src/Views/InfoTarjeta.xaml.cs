/*
 * Shows one card's details and assigned plates, and lets the user swap this page for a
 * plate-creation or card-change page. The constructor stores the card and list, and the
 * initializer waits for that before loading data, binding and building the view.
 */
using Pegasus.Griffin.ViewModels;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pegasus.Griffin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InfoTarjeta : ToolbarPage
    {
        private readonly InfoTarjetaViewModel ViewModel = new InfoTarjetaViewModel();
        private List<Tarjeta> Tarjetas;

        /// <summary>
        /// Stays true until the constructor has stored the card, so an initializer that runs
        /// earlier waits instead of reading an unset card.
        /// </summary>
        private bool SemaforoRojo = true;

        public InfoTarjeta(List<Tarjeta> tarjetas, Tarjeta t)
        {
            ViewModel.TarjetaActual = t;
            SemaforoRojo = false;
            Tarjetas = tarjetas;
        }

        protected override async void InicializarFormulario()
        {
            // Polls every 10 ms and never ends if the flag stays true.
            while (SemaforoRojo)
                await Task.Delay(10);
            await ViewModel.InicializarDatos();

            BindingContext = ViewModel;

            // PlatesView is only usable after this call, so its item source is set afterwards.
            InitializeComponent();

            ViewModel.ConfigurarCabecera(
                Recursos.Language.Tarjetas_VerSubtitulo,
                "\uF09D", null);
            PlatesView.ItemsSource = ViewModel.MatriculasAsignadas;
        }

        protected void NewPlateClicked(object sender, System.EventArgs e)
        {
            // Inserting the new page beneath this one and then popping replaces this page, so Back
            // skips it.
            Navigation.InsertPageBefore(new CrearMatricula(Tarjetas, ViewModel.TarjetaActual.Id, false), this);
            Navigation.PopAsync();
        }

        protected void ChangeCardClicked(object sender, System.EventArgs e)
        {
            Navigation.InsertPageBefore(new CambiarTarjetaHpp(ViewModel.TarjetaActual.Id), this);
            Navigation.PopAsync();
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();
            SetTitle(Recursos.Language.Tarjetas_Titulo);
            if (ViewModel != null)
            {
                ViewModel.ConfigurarCabecera(
                Recursos.Language.Tarjetas_VerSubtitulo,
                "\uF09D", null);
            }
        }
    }
}

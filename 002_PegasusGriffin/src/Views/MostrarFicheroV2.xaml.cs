/*
 * Page that loads a file by name through DescargarFicheroViewModel behind a loading popup, then
 * shows its formatted text in a scroll view. On failure it alerts, may end the session, and
 * leaves. The XAML is only built once loading has succeeded.
 */
using Pegasus.Griffin.Controls;
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Models.ResponseModels;
using Pegasus.Griffin.Recursos;
using Pegasus.Griffin.ViewModels;
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pegasus.Griffin.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MostrarFicheroV2 : ToolbarPage
	{
		private string Titulo;
		private string nombreArchivo;
		private DescargarFicheroViewModel ViewModel = new DescargarFicheroViewModel();

		/// <summary>
		/// Starts true and is cleared by the constructor; InicializarFormulario waits in 10 ms
		/// steps until then before loading.
		/// </summary>
		private bool SemaforoRojo = true;

        public MostrarFicheroV2(string nombreArchivo, string titulo)
        {
            Titulo = titulo;
			SemaforoRojo = false;
            this.nombreArchivo = nombreArchivo;
        }
        protected override async void InicializarFormulario()
        {
            await PopupNavigation.Instance.PushAsync(new LoadingPage(""));
			while (SemaforoRojo)
			{
				await Task.Delay(10);
			}
			ViewModelMessage resp = await ViewModel.CargarFichero(nombreArchivo);

			if (!resp.Success)
			{
				await DisplayAlert(Language.ERROR, resp.Message, Language.Aceptar);
				// An incorrect token also ends the session before both the loading popup and this
				// page are removed.
				if(resp.Code == ResponseResults.TOKEN_INCORRECT)
				{
					await CerrarSesion();
				}
				await PopupNavigation.Instance.PopAsync(true);
				await Navigation.PopAsync();
                return;
			}

			// Set before InitializeComponent so the XAML's bindings see the loaded view model.
			BindingContext = ViewModel;

			InitializeComponent();
            HideSettingsButton();
            LeerArchivo();
            SetTitle(Titulo);
            await PopupNavigation.Instance.PopAsync(true);
		}
		protected void LeerArchivo()
		{ 
			EscritorFicheros escritorFicheroConFormato = new EscritorFicheros();
			ScrollView sv = new ScrollView();
			StackLayout MyStackLayout = escritorFicheroConFormato.FormatearTexto(ViewModel.Fichero);
			sv.Content = MyStackLayout;
			Content = sv;
		}
	}
}

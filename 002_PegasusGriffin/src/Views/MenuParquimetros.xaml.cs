/*
 * Parking-meter menu page. On initialization it pops itself straight away when the current country
 * has parking meters disabled; otherwise it binds a MenuViewModel and builds its XAML. Its
 * handlers each push a new purchase, history or fine-cancellation page.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Pegasus.Griffin.Recursos;
using Pegasus.Griffin.ViewModels;
using Pegasus.Griffin;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.PlatformConfiguration;

namespace Pegasus.Griffin.Views
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class MenuParquimetros : ToolbarPage
    {
        MenuViewModel ViewModel = new MenuViewModel();

        protected override void InicializarFormulario()
        {
            if (ModGlobal.PaisActual.DesactivarParquimetros)
            {
                // The early return skips the binding and InitializeComponent, so no controls are
                // built on this path.
                Navigation.PopAsync();
                return;
            }
            BindingContext = ViewModel;
			InitializeComponent();
            SetTitle(Language.MenuParquimetros_Titulo);
        }

		protected void PagarParquimetro(object s, EventArgs e)
		{
			Navigation.PushAsync(new ComprarParquimetro());
		}

		protected void HistoricoParquimetros(object s, EventArgs e)
		{
			Navigation.PushAsync(new HistoricoParquimetros());
		}

		protected void AnularMultas(object s, EventArgs e)
		{
			Navigation.PushAsync(new AnularMultas());
		}

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Thickness safeArea = this.On<iOS>().SafeAreaInsets();
            // Keeps the top and side safe-area insets but drops the bottom one.
            safeArea.Bottom = 0;
            this.Padding = safeArea;

			// Also reapplies the title on every appearance, not only at initialization.
			SetTitle(Language.MenuParquimetros_Titulo);
        }
	}
}

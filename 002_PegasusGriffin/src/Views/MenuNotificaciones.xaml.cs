/*
 * Displays the customer's notifications: initialization asks the view model to load data, and on
 * failure it shows the error, ends the session when the token is rejected, then leaves the page.
 * Only a successful load binds the view model, builds the XAML and fills the list, whose taps open
 * a popup for the chosen notification.
 */
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Models.ResponseModels;
using Pegasus.Griffin.Recursos;
using Pegasus.Griffin.ViewModels;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pegasus.Griffin.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MenuNotificaciones : ToolbarPage
	{
		protected override async void InicializarFormulario()
		{
			ViewModelMessage result = await ViewModel.InicializarDatos();
			if (!result.Success)
			{
				await DisplayAlert(Language.ERROR, result.Message, Language.Aceptar);

				if (result.Code == ResponseResults.TOKEN_INCORRECT)
				{
					await CerrarSesion();
				}

				await Navigation.PopAsync();
				return;
			}

			BindingContext = ViewModel;

			// The XAML is built only here, after a successful load, so the tap handler can rely on
			// NotificationsView existing.
			InitializeComponent();

			NotificationsView.ItemsSource = ViewModel.NotificacionesCliente;
			NotificationsView.ItemTapped += NotificationItemClicked;
		}

		private readonly MenuNotificacionesViewModel ViewModel = new MenuNotificacionesViewModel();

		public MenuNotificaciones()
		{
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			SetTitle("Mis Notificaciones");
		}

		public void NotificationItemClicked(object sender, System.EventArgs e)
		{
			var SelectedNotificacion = (Notificacion)NotificationsView.SelectedItem;
			PopupNavigation.Instance.PushAsync(new NotificacionPopup(SelectedNotificacion));
			// Clearing the selection removes the tapped row's highlight once its popup is shown.
			NotificationsView.SelectedItem = null;
		}
	}
}

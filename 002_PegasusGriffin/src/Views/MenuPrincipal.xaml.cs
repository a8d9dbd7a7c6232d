/*
 * The main menu page first loads account data through its view model behind a loading popup. If
 * that load fails, it clears the stored session and replaces itself with the Principal page;
 * otherwise it builds the menu. Two flags read from persistent storage, whether the client has
 * cards and whether billing data exists, decide which menu options show a disabled overlay and
 * which click handlers navigate. After setup at most one follow-up popup is pushed: a tutorial, a
 * billing tutorial, a server message or a rating prompt. Tutorial popups reply through
 * MessagingCenter, and the handlers unsubscribe, close popups and either navigate or save the
 * choice.
 */
using System;
using System.Threading.Tasks;

using Rg.Plugins.Popup.Services;

using Pegasus.Griffin.Controls;
using Pegasus.Griffin.Models.ResponseModels;
using Pegasus.Griffin.Recursos;
using Pegasus.Griffin.ViewModels;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pegasus.Griffin.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MenuPrincipal : ToolbarPage
	{
		/// <summary>
		/// Both flags are refreshed from "TieneTarjetas" and "TieneFacturacion" on every
		/// OnAppearing. tarjeta gates every option except Aparcamientos, while facturacion only
		/// matters together with tarjeta.
		/// </summary>
		private bool tarjeta, facturacion;
		/// <summary>
		/// Set only after InitializeComponent, so OnAppearing touches the named overlay elements
		/// only once they exist.
		/// </summary>
		private bool initialized;

		private MenuPrincipalViewModel ViewModel = new MenuPrincipalViewModel();

		protected override async void InicializarFormulario()
		{
			await Task.Delay(10);
			// This loading popup is popped in both branches below, once after the session is
			// cleared and once after the menu is built.
			await PopupNavigation.Instance.PushAsync(new MainLoadingPage(), true);

			Models.ViewModelMessage resultado = await ViewModel.InicializarDatos();

			// A failed load makes the stored session unusable, so token, client id and the setup
			// flags are blanked both in storage and in ModGlobal.
			if (!resultado.Success)
			{
				VariablesPersistentes.EscribirString("TokenCliente", "");
				VariablesPersistentes.EscribirString("TokenCaducidad", "");
				VariablesPersistentes.EscribirString("IdCliente", "");
				VariablesPersistentes.EscribirBooleano("TieneTarjetas", false);
				VariablesPersistentes.EscribirBooleano("TieneFacturacion", false);
				VariablesPersistentes.EscribirBooleano("PrimeraVez", false);

				ModGlobal.Token = "";
				ModGlobal.ClientId = -1;

				// Writes are only persisted by this call; without it the cleared values may not
				// survive a restart.
				await VariablesPersistentes.GuardarCambios();

				if (resultado.Code == ResponseResults.VERSION_UNUPDATED)
				{
					await DisplayAlert(Language.Informacion, Language.ERROR_Version, Language.Aceptar);
					// "AND" selects the Android store URL; any other platform value opens the iOS
					// one.
					await Launcher.OpenAsync(new Uri(Utils.ObtenerPlataforma() == "AND" ? ModGlobal.AndroidStoreURL : ModGlobal.iOSStoreURL));
				}
				else
				{
					await DisplayAlert(Language.Atencion, Language.ERROR_TokenCaducado, Language.Aceptar);
				}

				// Inserting Principal beneath this page and then popping replaces the menu, so
				// back navigation cannot return to a menu with a cleared session.
				Navigation.InsertPageBefore(new Principal(), this);
				await Navigation.PopAsync();
				await PopupNavigation.Instance.PopAsync(true);
			}
			else
			{
				// A blocked client only gets an alert; the menu is still built afterwards.
				if (resultado.Code == ResponseResults.CLIENT_BLOCKED)
				{
          await DisplayAlert(Language.Atencion, Language.ERROR_UsuarioBloqueado, Language.Aceptar);
				}

        await ViewModel.ObtenerRating();

        BindingContext = ViewModel;

				HideBackButton();
				// The XAML is loaded here rather than in a constructor, so named elements such as
				// the overlays are null before this line.
				InitializeComponent();

				initialized = true;

				SetTitle(Language.MenuPrincipal_Titulo);

				// Without a card all six overlays show; with a card, parking meters and chargers
				// still follow the country's DesactivarParquimetros flag.
				if (!tarjeta)
				{
					EstanciasDisabled.IsVisible = true;
					ContratosDisabled.IsVisible = true;
					BonosDisabled.IsVisible = true;
					QRDisabled.IsVisible = true;
					ParquimetrosDisabled.IsVisible = true;
					CargadoresDisabled.IsVisible = true;
				}
				else
				{
					EstanciasDisabled.IsVisible = false;
					ContratosDisabled.IsVisible = false;
					BonosDisabled.IsVisible = false;
					QRDisabled.IsVisible = false;
					ParquimetrosDisabled.IsVisible = ModGlobal.PaisActual.DesactivarParquimetros;
					CargadoresDisabled.IsVisible = ModGlobal.PaisActual.DesactivarParquimetros;
				}

				// Example: tarjeta true and facturacion false gives !true || !false = true, so the
				// invoices overlay stays visible.
				FacturasDisabled.IsVisible = !tarjeta || !facturacion;

				await PopupNavigation.Instance.PopAsync(true);

				// Only the first matching branch runs, so at most one follow-up popup appears.
				if (ViewModel.MostrarTutorialTarjetas || ViewModel.MostrarTutorialMatriculas)
				{
					MessagingCenter.Subscribe<object, string>(this, "Tutorial", OnTutorialDecision);
					await PopupNavigation.Instance.PushAsync(new Menus.Tutorial(), true);
				}
        else if (ViewModel.MostrarTutorialFacturas)
        {
          MessagingCenter.Subscribe<object, string>(this, "TutorialFacturas", OnTutorialFacturasDecision);
          await PopupNavigation.Instance.PushAsync(new Menus.TutorialFacturacion(), true);
        }
				else if (ViewModel.MostrarMensaje)
				{
					resultado = await ViewModel.ObtenerMensaje();
					if (resultado.Success)
					{
						await PopupNavigation.Instance.PushAsync(new MostrarFicheroPopup(ViewModel.Mensaje.Mensaje, ViewModel.Mensaje.Titulo), true);
					}
				}
				else if (ViewModel.ValoracionCliente != null && ViewModel.ValoracionCliente.Eleccion != null)
				{
					// The rating popup reappears only when the earlier choice was neither "SI" nor
					// "NUNCA" and its ProximaFecha has passed.
					if (ViewModel.ValoracionCliente.Eleccion != "SI" && ViewModel.ValoracionCliente.Eleccion != "NUNCA" && ViewModel.ValoracionCliente.ProximaFecha < DateTime.Now)
					{
						await PopupNavigation.Instance.PushAsync(new Menus.Valoracion(), true);
					}
				}
				else
				{
					await PopupNavigation.Instance.PushAsync(new Menus.Valoracion(), true);
				}
			}
		}

		/// <summary>
		/// Each gated handler does nothing when its flag is off, matching the overlay shown over
		/// it; the PushAsync calls are not awaited.
		/// </summary>
		public void EstanciasClicked(object sender, EventArgs e)
		{
			if (tarjeta)
			{
				Navigation.PushAsync(new HistoricoTransitos());
			}
		}

		public void BonosClicked(object sender, EventArgs e)
		{
			if (tarjeta)
			{
				Navigation.PushAsync(new MenuBonosMultientrada());
			}
		}

		public void AbonosClicked(object sender, EventArgs e)
		{
			if (tarjeta)
			{
				Navigation.PushAsync(new MenuContratosAbonados());
			}
		}

		public void QRClicked(object sender, EventArgs e)
		{
			if (tarjeta)
			{
				Navigation.PushAsync(new CodigosQR());
			}
		}

		public void FacturasClicked(object sender, EventArgs e)
		{
			if (tarjeta && facturacion)
			{
				Navigation.PushAsync(new MenuFacturas());
			}
		}

		public void CargadoresClicked(object sender, EventArgs e)
		{
			if (tarjeta && !ModGlobal.PaisActual.DesactivarParquimetros)
			{
				Navigation.PushAsync(new MenuCargadores());
			}
		}

		public void AparcamientosClicked(object sender, EventArgs e)
		{
			Navigation.PushAsync(new Localizador());
		}

		public void ParquimetrosClicked(object sender, EventArgs e)
		{
			if (tarjeta && !ModGlobal.PaisActual.DesactivarParquimetros)
			{
				Navigation.PushAsync(new MenuParquimetros());
			}
		}

		/// <summary>
		/// Unsubscribing first stops a repeated "Tutorial" message from running this handler again.
		/// </summary>
		public async void OnTutorialDecision(object s, string decision)
		{
			MessagingCenter.Unsubscribe<object, string>(this, "Tutorial");

			if (PopupNavigation.Instance.PopupStack.Count > 0) { await PopupNavigation.Instance.PopAllAsync(true); }

			// "SI" opens card setup if that tutorial is pending, and plate setup otherwise,
			// passing true to the page.
			if (decision == "SI")
			{
				if (ViewModel.MostrarTutorialTarjetas)
				{
					await Navigation.PushAsync(new MenuTarjetas(true));
				}
				else if (ViewModel.MostrarTutorialMatriculas)
				{
					await Navigation.PushAsync(new MenuMatriculas(true));
				}
			}
			else
			{
				// Any other answer is saved, storing true only for "NO".
				VariablesPersistentes.EscribirBooleano("NoMostrarTutorial", decision == "NO");
				await VariablesPersistentes.GuardarCambios();
			}
		}

    /// <summary>
    /// Same pattern as OnTutorialDecision, but "SI" leads to the billing data page.
    /// </summary>
    public async void OnTutorialFacturasDecision(object s, string decision)
    {
      MessagingCenter.Unsubscribe<object, string>(this, "TutorialFacturas");

      if (PopupNavigation.Instance.PopupStack.Count > 0) { await PopupNavigation.Instance.PopAllAsync(true); }

      if (decision == "SI")
      {
        await Navigation.PushAsync(new DatosFacturacion());
      }
      else
      {
        VariablesPersistentes.EscribirBooleano("NoMostrarTutorial", decision == "NO");
        await VariablesPersistentes.GuardarCambios();
      }
    }

    protected override void OnAppearing() {
			base.OnAppearing();

      // The iOS safe-area insets become the page padding, with the bottom inset zeroed so content
      // reaches the bottom edge.
      Thickness margenes = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SafeAreaInsets(On<Xamarin.Forms.PlatformConfiguration.iOS>());
      margenes.Bottom = 0;
      Padding = margenes;

      SetTitle(Language.MenuPrincipal_Titulo);

			tarjeta = VariablesPersistentes.LeerBooleano("TieneTarjetas");
			facturacion = VariablesPersistentes.LeerBooleano("TieneFacturacion");

			if (initialized)
			{
				if (!tarjeta)
				{
					EstanciasDisabled.IsVisible = true;
					ContratosDisabled.IsVisible = true;
					BonosDisabled.IsVisible = true;
					QRDisabled.IsVisible = true;
					ParquimetrosDisabled.IsVisible = true;
					CargadoresDisabled.IsVisible = true;
				}
				else
				{
					EstanciasDisabled.IsVisible = false;
					ContratosDisabled.IsVisible = false;
					BonosDisabled.IsVisible = false;
					QRDisabled.IsVisible = false;
					ParquimetrosDisabled.IsVisible = ModGlobal.PaisActual.DesactivarParquimetros;
					CargadoresDisabled.IsVisible = ModGlobal.PaisActual.DesactivarParquimetros;
				}

				FacturasDisabled.IsVisible = !tarjeta || !facturacion;
			}

			// Screen brightness is reset through the platform service each time the menu appears.
			DependencyService.Get<IBrightnessService>().ResetBrightness();
		}
	}
}

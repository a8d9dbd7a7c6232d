/*
 * Picks the app's first page from persisted settings while the application is constructed. It
 * first scales shared constants from the static screen values and subscribes the push notification
 * handlers. It then restores the saved country and language. If neither gives a country, or
 * anything throws, it clears stored variables and opens country selection. StartApp sets the
 * language and its resources, chooses the start page from the recovery flag and the stored token,
 * expiry and client id, and seeds parking flags. Saves are started with Task.Run and never
 * awaited.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.PushNotification;
using Pegasus.Griffin.Recursos;
using Pegasus.Griffin.Views;

namespace Pegasus.Griffin
{
	public partial class EvteRen : Application
	{
		/// <summary>
		/// Read by the constructor, so these need a value before the instance is created; if unset
		/// they are 0.
		/// </summary>
		public static int ScreenHeight { get; set; }
		public static int ScreenWidth { get; set; }
		public static double Density { get; set; }

		public EvteRen()
		{
			Constantes.SetScale(ScreenWidth, ScreenHeight);
			Constantes.Density = EvteRen.Density;

			InitializeComponent();

			SetupNotificationEvents();

			string PaisGuardado = VariablesPersistentes.LeerString("PaisEVTEREN");
			try
			{
				string Idioma = VariablesPersistentes.LeerString("Idioma");
				if (!string.IsNullOrEmpty(PaisGuardado))
				{
					// A non-numeric stored value makes int.Parse throw, and the catch below sends
					// the user to country selection. An unknown id leaves PaisActual null; with an
					// empty language, StartApp then throws on IdiomaDefecto and reaches the same
					// catch.
					int codigoPais = int.Parse(PaisGuardado);
					ModGlobal.PaisActual = ModGlobal.PaisesDisponibles.Where(x => x.IdPais == codigoPais).FirstOrDefault();
					StartApp(Idioma);
				}
				else if (!string.IsNullOrEmpty(Idioma))
				{
					// With only a language stored, the country is the first one whose default
					// language culture matches it.
					PaisEVTEREN pais = ModGlobal.PaisesDisponibles.Where(x => x.IdiomaDefecto.Cultura == Idioma).FirstOrDefault();
					if (pais != null)
					{
						ModGlobal.PaisActual = pais;
						StartApp(Idioma);
					}
					else
					{
						VariablesPersistentes.LimpiarVariables();
						// The save runs in the background; the constructor goes on to set MainPage
						// without waiting for it.
						Task.Run(async () => await VariablesPersistentes.GuardarCambios());
						MainPage = new NavigationPage(new SeleccionarPais());
					}
				}
				else
				{
					VariablesPersistentes.LimpiarVariables();
					Task.Run(async () => await VariablesPersistentes.GuardarCambios());
					MainPage = new NavigationPage(new SeleccionarPais());
				}
			}
			catch (Exception)
			{
				// A stored value that can't be used is treated as no usable country.
				VariablesPersistentes.LimpiarVariables();
				Task.Run(async () => await VariablesPersistentes.GuardarCambios());
				MainPage = new NavigationPage(new SeleccionarPais());
			}
		}

		private void StartApp(string idioma)
		{
			ModGlobal.IdiomaActual = !string.IsNullOrEmpty(idioma) ? ModGlobal.IdiomasDisponibles.Where(x => x.Cultura == idioma).FirstOrDefault() : ModGlobal.PaisActual.IdiomaDefecto;
			ModGlobal.RecursosIdioma = new RecursosLocalizados(typeof(Language), ModGlobal.IdiomaActual);

            // The recovery flag is one-shot: it is cleared and saved before Identificacion is
            // shown, so the next launch takes the normal path. This branch does not seed the
            // parking flags.
            if (VariablesPersistentes.LeerBooleano("Recuperacion"))
            {
                VariablesPersistentes.EscribirBooleano("Recuperacion", false);
                Task.Run(async () => await VariablesPersistentes.GuardarCambios());
                MainPage = new NavigationPage(new Identificacion());
            }
            else
            {
                string token = VariablesPersistentes.LeerString("TokenCliente");
                ModGlobal.Token = token;

                string fechaCaducidad = VariablesPersistentes.LeerString("TokenCaducidad");
                string clientId = VariablesPersistentes.LeerString("IdCliente");
                if (!string.IsNullOrEmpty(token) && !string.IsNullOrEmpty(fechaCaducidad) && !string.IsNullOrEmpty(clientId))
                {
                    // A bad stored client id or expiry makes Parse throw here; StartApp runs
                    // inside the constructor's try, so this also ends in country selection.
                    ModGlobal.ClientId = int.Parse(clientId);
                    DateTime fecha = DateTime.Parse(fechaCaducidad);
                    // Checked before the expiry, so a first-time user always gets DatosCliente
                    // whatever the token's date.
                    if (VariablesPersistentes.LeerBooleano("PrimeraVez"))
                    {
                        MainPage = new NavigationPage(new DatosCliente(true));
                    }
                    else if (DateTime.Compare(fecha, DateTime.Now.AddDays(1)) > 0)
                    {
                        MainPage = new NavigationPage(new MenuPrincipal());
                    }
                    else
                    {
                        MainPage = new NavigationPage(new Principal());
                    }
                }
                else
                {
                    MainPage = new NavigationPage(new Principal());
                }

                // Each flag is written only when its key is absent, so a stored choice is kept;
                // new keys default to true.
                if (!VariablesPersistentes.Existe("EntradaAparcamiento"))
                {
                    VariablesPersistentes.EscribirBooleano("EntradaAparcamiento", true);
                }
                if (!VariablesPersistentes.Existe("SalidaAparcamiento"))
                {
                    VariablesPersistentes.EscribirBooleano("SalidaAparcamiento", true);
                }
                if (!VariablesPersistentes.Existe("EntradaAparcamientoGrupo"))
                {
                    VariablesPersistentes.EscribirBooleano("EntradaAparcamientoGrupo", true);
                }
                if (!VariablesPersistentes.Existe("SalidaAparcamientoGrupo"))
                {
                    VariablesPersistentes.EscribirBooleano("SalidaAparcamientoGrupo", true);
                }
                Task.Run(async () => await VariablesPersistentes.GuardarCambios());
            }
		}

		protected override void OnStart()
		{
		}

		protected override void OnSleep()
		{
		}

		protected override void OnResume()
		{
		}

		public void OnBackButtonPressed(object sender, EventArgs e)
		{
			if (MainPage.Navigation.NavigationStack.Count > 0)
			{
				// Not awaited, so the handler returns before the pop completes.
				MainPage.Navigation.PopAsync();
			}
		}

		public void OnMenuButtonPressed(object sender, EventArgs e)
		{
			Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new MenuLateral(), true);
		}

		public async void OnUserButtonPressed(object sender, EventArgs e)
		{
			// Popping to the root first means MenuMiCuenta always sits directly above the root
			// page.
			await MainPage.Navigation.PopToRootAsync();
			await MainPage.Navigation.PushAsync(new MenuMiCuenta());
		}

		private void SetupNotificationEvents()
		{
			CrossPushNotification.Current.OnTokenRefresh += async (s, p) =>
			{
				// The refreshed token is saved straight away, not left for a later GuardarCambios
				// call.
				VariablesPersistentes.EscribirString("TokenPush", p.Token);
				await VariablesPersistentes.GuardarCambios();
			};

			CrossPushNotification.Current.OnNotificationReceived += (s, p) =>
			{
				// Only notifications with a "body" entry produce an alert. A missing title falls
				// back to the localized Informacion text, and the alert is marshalled onto the
				// main thread.
				if (p.Data.ContainsKey("body"))
				{
					string title = p.Data.ContainsKey("title") ? p.Data["title"].ToString() : Language.Informacion;
					Device.BeginInvokeOnMainThread(() => MainPage.DisplayAlert(title, p.Data["body"].ToString(), Language.Aceptar));
				}
			};
		}
	}
}

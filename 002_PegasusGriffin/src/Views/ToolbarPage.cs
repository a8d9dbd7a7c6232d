using System.Threading.Tasks;
using Xamarin.Forms;

namespace Pegasus.Griffin.Views
{
    /// <summary>
    /// Base of the pages with the header bar. The bar is the "ToolbarTemplate" resource of the
    /// application (EvteRen.LoadDataTemplate), which binds BackImage, TitleText, MostrarUsuario
    /// and MenuImage of this page; the page's Content goes below the bar.
    /// </summary>
    public class ToolbarPage : ContentPage
    {
        #region |  CABECERA  |

        public static readonly BindableProperty BackImageProperty = BindableProperty.Create(nameof(BackImage), typeof(string), typeof(ToolbarPage), Constantes.ICONO_FLECHA);
        public string BackImage
        {
            get { return (string)GetValue(BackImageProperty); }
            set { SetValue(BackImageProperty, value); }
        }

        public static readonly BindableProperty TitleTextProperty = BindableProperty.Create(nameof(TitleText), typeof(string), typeof(ToolbarPage), string.Empty);
        public string TitleText
        {
            get { return (string)GetValue(TitleTextProperty); }
            set { SetValue(TitleTextProperty, value); }
        }

        public static readonly BindableProperty MostrarUsuarioProperty = BindableProperty.Create(nameof(MostrarUsuario), typeof(bool), typeof(ToolbarPage), true);
        public bool MostrarUsuario
        {
            get { return (bool)GetValue(MostrarUsuarioProperty); }
            set { SetValue(MostrarUsuarioProperty, value); }
        }

        public static readonly BindableProperty MenuImageProperty = BindableProperty.Create(nameof(MenuImage), typeof(string), typeof(ToolbarPage), Constantes.ICONO_OPCIONES);
        public string MenuImage
        {
            get { return (string)GetValue(MenuImageProperty); }
            set { SetValue(MenuImageProperty, value); }
        }

        #endregion

        #region |  CONFIGURAR  |

        /// <summary>
        /// Runs before the constructor body of the derived page, so an override that needs values
        /// from that constructor waits for them (SemaforoRojo).
        /// </summary>
        public ToolbarPage()
        {
            ControlTemplate = (ControlTemplate)Application.Current.Resources["ToolbarTemplate"];
            // The account button only with a session, as the side menu reads it.
            MostrarUsuario = !string.IsNullOrEmpty(VariablesPersistentes.LeerString("TokenCliente"));
            InicializarFormulario();
        }

        /// <summary>
        /// Overridden by each page to load its data and build its controls.
        /// </summary>
        protected virtual void InicializarFormulario()
        {
        }

        protected void SetTitle(string titulo)
        {
            TitleText = titulo;
        }

        protected void HideBackButton()
        {
            BackImage = string.Empty;
        }

        protected void HideUserButton()
        {
            MostrarUsuario = false;
        }

        protected void HideSettingsButton()
        {
            MenuImage = string.Empty;
        }

        #endregion

        #region |  SESION  |

        /// <summary>
        /// Clears the stored session as the side menu's log-out does and leaves Principal as the
        /// only page.
        /// </summary>
        protected async Task CerrarSesion()
        {
            VariablesPersistentes.EscribirString("TokenCliente", "");
            VariablesPersistentes.EscribirString("TokenCaducidad", "");
            VariablesPersistentes.EscribirString("IdCliente", "");
            VariablesPersistentes.EscribirBooleano("TieneTarjetas", false);
            VariablesPersistentes.EscribirBooleano("TieneFacturacion", false);
            VariablesPersistentes.EscribirBooleano("PrimeraVez", false);
            ModGlobal.Token = "";
            ModGlobal.ClientId = -1;
            await VariablesPersistentes.GuardarCambios();

            Navigation.InsertPageBefore(new Principal(), Navigation.NavigationStack[0]);
            await Navigation.PopToRootAsync();
        }

        #endregion
    }
}

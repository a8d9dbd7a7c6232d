/*
 * Shows a text file on a scrollable page in the current language. The constructor picks a Spanish,
 * Romanian or English file name from the first two letters of the culture. Initialization waits
 * for the constructor to finish, binds the menu view model, builds the XAML and hides the settings
 * and user buttons. It then loads the file and sets the title.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Pegasus.Griffin.ViewModels;

namespace Pegasus.Griffin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MostrarFichero : ToolbarPage
    {
        readonly string archivo;
        readonly string archivoDefecto;
        string Titulo;
        MenuViewModel ViewModel = new MenuViewModel();

        /// <summary>
        /// InicializarFormulario polls this every 10 ms and only continues once the constructor
        /// clears it.
        /// </summary>
        bool SemaforoRojo = true;

        public MostrarFichero(string nombreArchivo, string titulo)
        {
            // The English name is kept as the fallback. For example, "Ayuda" with culture "es-ES"
            // gives "AyudaES.txt", with "AyudaEN.txt" as fallback.
            archivoDefecto = archivo = string.Format("{0}EN.txt", nombreArchivo);

            if (ModGlobal.IdiomaActual.Cultura.Substring(0, 2) == "es")
            {
                archivo = string.Format("{0}ES.txt", nombreArchivo);
            }
            else if (ModGlobal.IdiomaActual.Cultura.Substring(0, 2) == "ro")
            {
                archivo = string.Format("{0}RO.txt", nombreArchivo);
            }
            else
            {
                archivo = string.Format("{0}EN.txt", nombreArchivo);
            }

            Titulo = titulo;
            // Cleared last so the waiting initializer sees both the file name and the title
            // already set.
            SemaforoRojo = false;
        }
        
        protected async override void InicializarFormulario()
        {
            while (SemaforoRojo)
            {
                await Task.Delay(10);
            }

            BindingContext = ViewModel;
            InitializeComponent();
            HideSettingsButton(); HideUserButton();

            LeerArchivo();

            SetTitle(Titulo);
        }

        protected void LeerArchivo()
        {
            try
            {
                EscritorFicheros EscritorTexto = new EscritorFicheros(archivo);
                ScrollView Scroll = new ScrollView();
                StackLayout Layout = (EscritorTexto.FormatearArchivo(typeof(MostrarFichero)));
                Scroll.Content = Layout;
                Content = Scroll;
            }
            catch(Exception)
            {
                // Any exception from the localized file switches to the English one; a failure
                // here is not caught.
                EscritorFicheros EscritorTexto = new EscritorFicheros(archivoDefecto);
                ScrollView Scroll = new ScrollView();
                StackLayout Layout = (EscritorTexto.FormatearArchivo(typeof(MostrarFichero)));
                Scroll.Content = Layout;
                Content = Scroll;
            }    
        }
    }
}

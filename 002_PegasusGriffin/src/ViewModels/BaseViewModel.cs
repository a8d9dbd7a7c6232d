/*
 * Base for the screen view models: raises property change notifications, keeps the header title,
 * icon and icon font family, and captures the shared localized resources from ModGlobal when
 * constructed. Subclasses supply their own load step through InicializarDatos, which returns a
 * ViewModelMessage for the caller to act on.
 */
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Recursos;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Pegasus.Griffin.ViewModels
{
    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        private string _titulo, _icono;
        public RecursosLocalizados Recursos { get; private set; }
        /// <summary>
        /// Read once per instance from the application resource "IconFont". The explicit cast picks
        /// the current platform's value, so the resource must exist before any view model is built.
        /// </summary>
        private string _iconoFontFamily = (string)(OnPlatform<string>)Application.Current.Resources["IconFont"];
        public BaseViewModel()
        {
            Recursos = ModGlobal.RecursosIdioma;
        }

        public void OnPropertyChanged([CallerMemberName] string property = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }
        public event PropertyChangedEventHandler PropertyChanged;
        public void SetIdioma(string idioma)
        {
            // Only broadcasts the language under the "Idioma" message; Recursos is not changed
            // here.
            MessagingCenter.Send<object, string>(this, "Idioma", idioma);
        }
        public string Titulo
        {
            get
            {
                return _titulo;
            }
            set
            {
                _titulo = value;
                OnPropertyChanged("Titulo");
            }
        }
        public string Icono
        {
            get
            {
                return _icono;
            }
            set
            {
                _icono = value;
                OnPropertyChanged("Icono");
            }
        }
        public string IconoFontFamily
        {
            get
            {
                return _iconoFontFamily;
            }
            set
            {
                _iconoFontFamily = value;
                OnPropertyChanged("IconoFontFamily");
            }
        }

        /// <summary>
        /// A null fontFamily keeps the current icon font; the title and icon are always replaced.
        /// </summary>
        public void ConfigurarCabecera(string titulo, string imagen, string fontFamily = null)
        {
            Titulo = titulo;
            Icono = imagen;
            if (fontFamily != null)
                IconoFontFamily = fontFamily;
        }

        public void CambiarCabecera(string titulo)
        {
            Titulo = titulo;
        }

        public abstract Task<ViewModelMessage> InicializarDatos();
    }
}

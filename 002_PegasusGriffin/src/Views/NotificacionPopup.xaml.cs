/*
 * Shows one notification in a popup page, copying its date, title and description into properties
 * that the page's XAML binds to through itself as binding context.
 */
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;

namespace Pegasus.Griffin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificacionPopup : PopupPage
    {
        public string Fecha { get; set; }
        public string Titulo { get; set; }
        public string Texto { get; set; }

        public NotificacionPopup(Notificacion data)
        {
            Fecha = data.Fecha;
            Titulo = data.Titulo;
            Texto = data.Descripcion;
            // These plain properties raise no change notification, so values assigned after
            // construction won't reach the view.
            BindingContext = this;
            InitializeComponent();
        }
    }
}

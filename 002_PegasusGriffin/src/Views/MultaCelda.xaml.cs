using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pegasus.Griffin.Views
{
    /// <summary>
    /// Row of AnularMultas' list: one fine (Multa) as binding context.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MultaCelda : ViewCell
    {
        public MultaCelda()
        {
            InitializeComponent();
        }
    }
}

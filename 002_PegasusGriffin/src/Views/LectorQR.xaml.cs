/*
 * Page that binds a new MenuViewModel and, on each scan result, passes the text to MessagingCenter
 * subscribers and then leaves the page, both on the main thread.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;
using Pegasus.Griffin.ViewModels;
using Pegasus.Griffin.Recursos;
using Pegasus.Griffin.Models;
using Xamarin.Essentials;


namespace Pegasus.Griffin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LectorQR : ContentPage
    {

        private MenuViewModel ViewModel = new MenuViewModel();

        public LectorQR()
        {
            this.BindingContext = ViewModel;
            InitializeComponent();
        }
        public void ScanViewOnScanResult(ZXing.Result result)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // The scanned text is the sender, so subscribers must register with a string
                // sender and the "Cargadores" message.
                MessagingCenter.Send(result.Text, "Cargadores");
                Navigation.PopAsync();
            });
        }
    }
}

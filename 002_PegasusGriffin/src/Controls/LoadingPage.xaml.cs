/*
 * Shows a message in a popup page through a small view model. The message is set at construction
 * and can be replaced later through UpdateMessage. Each change raises PropertyChanged, so the
 * bound view refreshes.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Animations;

namespace Pegasus.Griffin.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LoadingPage : PopupPage
	{
        LoadingPageViewModel viewModel = new LoadingPageViewModel();
        public LoadingPage(string message = "")
		{
			viewModel.Message = message;
			// The binding context is set before InitializeComponent so that bindings in the XAML
			// find the view model and its initial message as soon as they are built.
			BindingContext = viewModel;
			InitializeComponent ();
		}

		public void UpdateMessage(string message)
		{
			viewModel.Message = message;
		}

		protected override bool OnBackButtonPressed()
		{
			// Returning true marks the back press as handled, so the popup stays open and the
			// calling code must remove it.
			return true;
		}

		protected override bool OnBackgroundClicked()
		{
			// Returning false keeps a tap outside the popup from closing it.
			return false;
		}
	}

	public class LoadingPageViewModel : INotifyPropertyChanged
	{
		string message;

		public string Message
		{
			get { return message; }
			set
			{
				message = value;
				// CallerMemberName fills in "Message" as the property name.
				OnPropertyChanged();
			}
		}

		public void OnPropertyChanged([CallerMemberName] string property = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
		}
		public event PropertyChangedEventHandler PropertyChanged;
	}
}

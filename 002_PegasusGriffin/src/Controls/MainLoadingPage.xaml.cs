/*
 * Shows a popup page that only loads its XAML layout and holds no data of its own. Like
 * LoadingPage, it ignores the back button and taps on the background, so it closes only when code
 * removes it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Animations;
using Xamarin.Forms.Maps;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Json;
using ZXing;
using SkiaSharp.Views;
using SkiaSharp;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Pegasus.Griffin.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MainLoadingPage : PopupPage
	{
		public MainLoadingPage()
		{

			InitializeComponent();

		}

		protected override bool OnBackButtonPressed()
		{
			return true;
		}

		protected override bool OnBackgroundClicked()
		{
			return false;
		}
	}
}

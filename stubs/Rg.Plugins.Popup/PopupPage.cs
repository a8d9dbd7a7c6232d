// Stands in for Rg.Plugins.Popup's PopupPage (the popup package is not served here).
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    /// <summary>
    /// A page shown above the navigation stack through <see cref="PopupNavigation"/>.
    /// </summary>
    public class PopupPage : ContentPage
    {
        /// <summary>
        /// How the popup comes in and goes out, as set in XAML; nothing here animates.
        /// </summary>
        public ScaleAnimation Animation { get; set; }

        /// <summary>
        /// Called when the person taps outside the popup's content; true closes the popup.
        /// </summary>
        protected virtual bool OnBackgroundClicked()
        {
            return true;
        }

        /// <summary>
        /// The device calls this when the person taps outside the popup's content: the popup
        /// closes if <see cref="OnBackgroundClicked"/> says so. Returns whether it closed.
        /// </summary>
        public bool SendBackgroundClick()
        {
            if (!OnBackgroundClicked())
            {
                return false;
            }

            PopupNavigation.Instance.RemovePage(this);
            return true;
        }
    }
}

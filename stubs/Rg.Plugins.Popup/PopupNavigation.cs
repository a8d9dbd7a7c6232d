// Stands in for Rg.Plugins.Popup's PopupNavigation (the popup package is not served here).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    /// <summary>
    /// The stack of open popups, above the application's main page. The last page is on top.
    /// </summary>
    public class PopupNavigation
    {
        private readonly List<PopupPage> pila = new List<PopupPage>();

        public static PopupNavigation Instance { get; } = new PopupNavigation();

        public IReadOnlyList<PopupPage> PopupStack => pila.AsReadOnly();

        /// <summary>
        /// Puts the page on top at once, before the task ends. Its Parent becomes the main page, so
        /// Navigation inside the popup reaches the main navigation page.
        /// </summary>
        public Task PushAsync(PopupPage page, bool animate = true)
        {
            pila.Add(page);
            page.Parent = Application.Current?.MainPage;
            page.SendAppearing();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Closes the popup on top.
        /// </summary>
        public Task PopAsync(bool animate = true)
        {
            if (pila.Count == 0)
            {
                throw new InvalidOperationException("No Page in PopupStack");
            }

            RemovePage(pila[pila.Count - 1]);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Closes every popup, the top one first.
        /// </summary>
        public Task PopAllAsync(bool animate = true)
        {
            if (pila.Count == 0)
            {
                throw new InvalidOperationException("No Page in PopupStack");
            }

            while (pila.Count > 0)
            {
                RemovePage(pila[pila.Count - 1]);
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Takes the page out of the stack, wherever it is, and tells it that it disappeared.
        /// </summary>
        internal void RemovePage(PopupPage page)
        {
            if (pila.Remove(page))
            {
                page.SendDisappearing();
            }
        }
    }
}

/*
 * ListView that runs a bindable LoadMoreCommand when the last item of its ItemsSource appears,
 * then scrolls back to the item before it. End detection only works when ItemsSource implements
 * IList.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Pegasus.Griffin.Controls
{
    public class InfiniteListView : ListView
    {

        public static readonly BindableProperty LoadMoreCommandProperty = BindableProperty.Create("LoadMoreCommand", typeof(ICommand), typeof(InfiniteListView), default(ICommand), BindingMode.TwoWay, null, null, null, null, null);
        public ICommand LoadMoreCommand
        {
            get { return (ICommand)GetValue(LoadMoreCommandProperty); }
            set { SetValue(LoadMoreCommandProperty, value); }
        }

        public InfiniteListView()
        {
            // Subscribed once in the constructor; the handler does nothing while LoadMoreCommand
            // is unset.
            ItemAppearing += InfiniteListView_ItemAppearing;
        }

        void InfiniteListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            var _lis = ItemsSource as System.Collections.IList;

            // Compares by reference with the final entry. With 20 items, only the appearance of
            // the item at index 19 triggers loading.
            if (_lis != null && e.Item == _lis[_lis.Count - 1])
            {
                // Captured before Execute, so it is the entry that was second-to-last when the end
                // was reached. It stays null for a one-item list, which skips the scroll.
                object itemScrollTo = null;
                if (_lis.Count > 1)
                {
                    itemScrollTo = _lis[_lis.Count - 2];
                }

                if (LoadMoreCommand != null && LoadMoreCommand.CanExecute(null))
                {
                    LoadMoreCommand.Execute(null);
                    if (itemScrollTo != null)
                    {
                        ScrollTo(itemScrollTo, ScrollToPosition.End, true);
                    }
                }
            }
        }
    }
}

/*
 * Entry subclass that adds no behaviour: its constructor and OnParentSet only defer to Entry.
 */
using Xamarin.Forms;

namespace Pegasus.Griffin.Controls
{
    public class TitleRoundEntry : Entry
    {
        public TitleRoundEntry()
        {
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
        }
    }
}

/*
 * Subclass of Entry; its OnParentSet override only forwards to the base.
 */
using Xamarin.Forms;

namespace Pegasus.Griffin.Controls
{
    public class FormRoundEntry: Entry
    {
        public FormRoundEntry()
        {

        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
        }
    }
}

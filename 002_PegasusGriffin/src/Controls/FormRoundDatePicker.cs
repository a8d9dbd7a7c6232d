/*
 * Subclass of DatePicker whose OnParentSet override only calls the base implementation.
 */
using Xamarin.Forms;

namespace Pegasus.Griffin.Controls
{
    public class FormRoundDatePicker: DatePicker
    {
        public FormRoundDatePicker()
        {

        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
        }
    }
}

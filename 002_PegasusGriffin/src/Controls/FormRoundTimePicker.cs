/*
 * Subclass of TimePicker with an empty constructor and no added members.
 */
using Xamarin.Forms;

namespace Pegasus.Griffin.Controls
{
    public class FormRoundTimePicker : TimePicker
    {
        public FormRoundTimePicker()
        {

        }
    }
}

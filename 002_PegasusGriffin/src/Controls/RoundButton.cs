using Xamarin.Forms;

namespace Pegasus.Griffin.Controls
{
    /// <summary>
    /// A Button subclass whose constructor and OnParentSet only call the base class.
    /// </summary>
    public class RoundButton : Button
    {
        public RoundButton() : base()
        {

        }
        protected override void OnParentSet()
        {
            base.OnParentSet();

        }
    }
}

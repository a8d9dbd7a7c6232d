/*
 * Subclass of Picker that adds a bindable BorderColor property; its OnParentSet override only
 * calls the base.
 */
using Xamarin.Forms;

namespace Pegasus.Griffin.Controls
{
    public class FormRoundPicker: Picker
    {

        /// <summary>
        /// Defaults to the colour parsed from hex #003770 and binds two-way by default, so a change
        /// made on the control is written back to a bound source.
        /// </summary>
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(FormRoundPicker), Color.FromHex("#003770"),BindingMode.TwoWay, null, null, null, null, null);
        public Color BorderColor
        {
            get
            {
                return (Color) GetValue(BorderColorProperty);
            }
            set
            {
                SetValue(BorderColorProperty, value);
            }
        }

        public FormRoundPicker()
        {

        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
        }
    }
}

/*
 * Subclass of Label that carries a bindable long IndexId alongside its text.
 */
using Xamarin.Forms;

namespace Pegasus.Griffin.Controls
{
    public class IndexLabel: Label
    {

        /// <summary>
        /// Defaults to 0 and binds two-way. The default is written as 0L so that its boxed type
        /// matches the long property type.
        /// </summary>
        public static readonly BindableProperty IndexIdProperty = BindableProperty.Create(nameof(IndexId), typeof(long), typeof(long), 0L, BindingMode.TwoWay, null, null, null, null, null);
        public long IndexId
        {
            get
            {
                return (long)GetValue(IndexIdProperty);
            }
            set
            {
                SetValue(IndexIdProperty, value);
            }
        }


        public IndexLabel():base()
        {

        }
    }
}

using Xamarin.Forms;

namespace Pegasus.Griffin.Controls
{
    /// <summary>
    /// Picker with a colour for its drop-down icon. Title, TextColor, FontFamily, FontSize,
    /// SelectedIndex, ItemsSource and SelectedItem are the Picker's own.
    /// </summary>
    public class CustomComboBox : Picker
    {
        public static readonly BindableProperty IconColorProperty = BindableProperty.Create(nameof(IconColor), typeof(Color), typeof(CustomComboBox), Color.Default);
        public Color IconColor
        {
            get
            {
                return (Color)GetValue(IconColorProperty);
            }
            set
            {
                SetValue(IconColorProperty, value);
            }
        }
    }
}

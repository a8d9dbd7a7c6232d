/*
 * Extends CustomComboBox with typed ItemsSource and SelectedItem accessors, and turns every
 * SelectedItem property change into a call of the SelectedIndexChanged handler, so pages can
 * subscribe with += as they would on a picker.
 */
using System;
using System.Collections;
using Xamarin.Forms;

namespace Pegasus.Griffin.Controls
{
    public class FormComboBox: CustomComboBox
    {
        public IList ItemsSource
        {
            get => (IList)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public EventHandler SelectedIndexChanged { get; set; }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName: propertyName);

            // The handler fires on any SelectedItem change, including one made from code rather
            // than by the user.
            if (propertyName.Equals(nameof(SelectedItem)))
            {
                SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}

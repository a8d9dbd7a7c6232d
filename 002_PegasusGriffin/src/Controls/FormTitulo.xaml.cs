/*
 * Code-behind for a ContentView whose layout is compiled from its XAML. It exposes three string
 * bindable properties, Titulo, Icono and IconoFontFamily, that callers can set or bind.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pegasus.Griffin.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FormTitulo : ContentView
    {
        public FormTitulo()
        {
            // Builds the child views declared in the XAML; named elements from the markup can only
            // be used after this call.
            InitializeComponent();
        }

        /// <summary>
        /// Defaults to null and binds two-way by default, so a value set on the control is pushed
        /// back to a bound source.
        /// </summary>
        public static readonly BindableProperty TituloProperty = BindableProperty.Create(nameof(Titulo), typeof(string), typeof(string), null, BindingMode.TwoWay, null, null, null, null, null);
        public string Titulo
        {
            get
            {
                return (string)GetValue(TituloProperty);
            }
            set
            {
                SetValue(TituloProperty, value);
            }
        }
        
        /// <summary>
        /// Same pattern as Titulo: null default and two-way binding.
        /// </summary>
        public static readonly BindableProperty IconoProperty = BindableProperty.Create(nameof(Icono), typeof(string), typeof(string), null, BindingMode.TwoWay, null, null, null, null, null);
        public string Icono
        {
            get
            {
                return (string)GetValue(IconoProperty);
            }
            set
            {
                SetValue(IconoProperty, value);
            }
        }

        /// <summary>
        /// Like the other two properties, it defaults to null and binds two-way.
        /// </summary>
        public static readonly BindableProperty IconoFontFamilyProperty = BindableProperty.Create(nameof(IconoFontFamily), typeof(string), typeof(string), null, BindingMode.TwoWay, null, null, null, null, null);
        public string IconoFontFamily
        {
            get
            {
                return (string)GetValue(IconoFontFamilyProperty);
            }
            set
            {
                SetValue(IconoFontFamilyProperty, value);
            }
        }
    }
}

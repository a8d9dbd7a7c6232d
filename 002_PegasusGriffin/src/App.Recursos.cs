/*
 * Builds the app's root navigation page and, in code, its resource dictionary: per-platform font
 * families, named colors, control styles, a converter and a toolbar template. Styles read fonts
 * and colors back from that same dictionary through Recurso, so each key must be added before a
 * style uses it. Scaled sizes from Constantes are read once here, so a later change to the scale
 * leaves these styles as they were.
 */
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Pegasus.Griffin.Models;

namespace Pegasus.Griffin
{
    public partial class EvteRen : Application
    {
        #region |  CONFIGURAR  |

        public void NuevoMainPage()
        {
            // Replaces any existing navigation stack with a new one rooted at Principal.
            this.MainPage = new NavigationPage(new Views.Principal()) { BarBackgroundColor = Color.FromHex(Constantes.COLOR_HEADER), BarTextColor = Color.White };
        }

        internal static Color LthemeColor { get; set; }

        #endregion

        #region |  RECURSOS  |

        private void InitializeComponent()
        {
            var recursos = new ResourceDictionary();
            this.Resources = recursos;

            // FUENTES
            recursos.Add("IconFont", FuentePlataforma("fa-solid-900.ttf#Font Awesome 5 Free Solid", "FontAwesome5Free-Solid"));
            recursos.Add("BrandsIconFont", FuentePlataforma("fa-brands-400.ttf#Font Awesome 5 Brands Regular", "FontAwesome5Brands-Regular"));
            recursos.Add("TextFont", FuentePlataforma("ARIAL.TTF#Arial", "Arial"));
            recursos.Add("IPKHIconFont", FuentePlataforma("icomoon.ttf#icomoon", "icomoon"));
            recursos.Add("IPKHIconFont2", FuentePlataforma("icomoon2.ttf#icomoon2", "icomoon2"));

            // COLORES
            recursos.Add("MenuFondo", Color.FromHex("#003770"));
            recursos.Add("MenuFondoDesaturado", Color.FromHex("#7F9BB7"));
            recursos.Add("MenuBoton1", Color.FromHex("#003770"));
            recursos.Add("MenuBoton2", Color.FromHex("#1C437C"));
            recursos.Add("MenuTexto", Color.FromHex("#FFFFFF"));
            recursos.Add("MenuIcono", Color.FromHex("#FFFFFF"));
            recursos.Add("MenuAmarillo", Color.FromHex("#FFE619"));
            recursos.Add("MenuGris", Color.FromHex("#677D85"));
            recursos.Add("MenuGrisClaro", Color.FromHex("#E7E7E5"));
            recursos.Add("MenuVerde", Color.FromHex("#73CF73"));
            recursos.Add("MenuRojo", Color.FromHex("#E61849"));
            recursos.Add("MenuNaranja", Color.FromHex("#FF7F00"));
            recursos.Add("TicketDesactivado", Color.FromHex("#E0E0E0"));
            recursos.Add("FormFondo", Color.FromHex("#FFFFFF"));
            recursos.Add("FormTexto1", Color.FromHex("#003770"));
            recursos.Add("FormBoton", Color.FromHex("#FFE619"));
            recursos.Add("FormTexto2", Color.FromHex("#333333"));
            recursos.Add("FormEntry", Color.FromHex("#E4E4E4"));
            recursos.Add("FormLista", Color.FromHex("#FFFFFF"));
            recursos.Add("FormSeparador", Color.FromHex("#003770"));
            recursos.Add("FormDesactivado", Color.FromHex("#DDDDDD"));
            recursos.Add("TarjetaFondo", Color.FromHex("#EDECEB"));
            recursos.Add("Enlace", Color.FromHex("#0645AD"));
            recursos.Add("Seleccionado", Color.FromHex("#FFE619"));
            recursos.Add("Desactivado", Color.FromHex("#68000000"));

            // ESTILOS
            var formIconStyle = new Style(typeof(Label));
            formIconStyle.Setters.Add(Recurso(recursos, Label.TextColorProperty, "FormTexto1"));
            formIconStyle.Setters.Add(Recurso(recursos, Label.FontFamilyProperty, "IconFont"));
            formIconStyle.Setters.Add(Valor(Label.FontSizeProperty, Constantes.Size30));
            recursos.Add("FormIconStyle", formIconStyle);

            var formIconStyleButton = new Style(typeof(Button));
            formIconStyleButton.Setters.Add(Recurso(recursos, Button.TextColorProperty, "FormTexto1"));
            formIconStyleButton.Setters.Add(Recurso(recursos, Button.FontFamilyProperty, "IconFont"));
            formIconStyleButton.Setters.Add(Valor(Button.FontSizeProperty, Constantes.Size30));
            recursos.Add("FormIconStyleButton", formIconStyleButton);

            var formIPKHIconStyle = new Style(typeof(Label));
            formIPKHIconStyle.Setters.Add(Recurso(recursos, Label.TextColorProperty, "FormTexto1"));
            formIPKHIconStyle.Setters.Add(Recurso(recursos, Label.FontFamilyProperty, "IPKHIconFont"));
            formIPKHIconStyle.Setters.Add(Valor(Label.FontSizeProperty, Constantes.Size30));
            recursos.Add("FormIPKHIconStyle", formIPKHIconStyle);

            var formBrandIconStyle = new Style(typeof(Label));
            formBrandIconStyle.Setters.Add(Recurso(recursos, Label.TextColorProperty, "FormTexto1"));
            formBrandIconStyle.Setters.Add(Recurso(recursos, Label.FontFamilyProperty, "BrandsIconFont"));
            formBrandIconStyle.Setters.Add(Valor(Label.FontSizeProperty, Constantes.Size30));
            recursos.Add("FormBrandIconStyle", formBrandIconStyle);

            var menuIconStyle = new Style(typeof(Label));
            menuIconStyle.Setters.Add(Recurso(recursos, Label.TextColorProperty, "MenuIcono"));
            menuIconStyle.Setters.Add(Recurso(recursos, Label.FontFamilyProperty, "IconFont"));
            menuIconStyle.Setters.Add(Valor(Label.FontSizeProperty, Constantes.Size60));
            recursos.Add("MenuIconStyle", menuIconStyle);

            var formLabelStyle = new Style(typeof(Label));
            formLabelStyle.Setters.Add(Recurso(recursos, Label.TextColorProperty, "FormTexto1"));
            formLabelStyle.Setters.Add(Recurso(recursos, Label.FontFamilyProperty, "TextFont"));
            formLabelStyle.Setters.Add(Valor(Label.FontSizeProperty, Constantes.Size12));
            formLabelStyle.Setters.Add(Valor(View.MarginProperty, Constantes.M_all_0_5_0_0));
            recursos.Add("FormLabelStyle", formLabelStyle);

            var formTextStyle = new Style(typeof(Label));
            formTextStyle.Setters.Add(Recurso(recursos, Label.TextColorProperty, "FormTexto2"));
            formTextStyle.Setters.Add(Recurso(recursos, Label.FontFamilyProperty, "TextFont"));
            formTextStyle.Setters.Add(Valor(Label.FontSizeProperty, Constantes.Size11));
            formTextStyle.Setters.Add(Valor(View.MarginProperty, Constantes.M_xy_0_4));
            recursos.Add("FormTextStyle", formTextStyle);

            var menuLabelStyle = new Style(typeof(Label));
            menuLabelStyle.Setters.Add(Recurso(recursos, Label.TextColorProperty, "MenuTexto"));
            menuLabelStyle.Setters.Add(Recurso(recursos, Label.FontFamilyProperty, "TextFont"));
            menuLabelStyle.Setters.Add(Valor(Label.FontSizeProperty, Constantes.Size14));
            recursos.Add("MenuLabelStyle", menuLabelStyle);

            var formEntryStyle = new Style(typeof(Entry));
            formEntryStyle.Setters.Add(Recurso(recursos, Entry.TextColorProperty, "FormTexto2"));
            formEntryStyle.Setters.Add(Recurso(recursos, Entry.FontFamilyProperty, "TextFont"));
            formEntryStyle.Setters.Add(Valor(Entry.FontSizeProperty, Constantes.Size11));
            formEntryStyle.Setters.Add(Valor(View.MarginProperty, Constantes.M_xy_0_4));
            recursos.Add("FormEntryStyle", formEntryStyle);

            var formDatePickerStyle = new Style(typeof(DatePicker));
            formDatePickerStyle.Setters.Add(Recurso(recursos, DatePicker.TextColorProperty, "FormTexto2"));
            formDatePickerStyle.Setters.Add(Recurso(recursos, DatePicker.FontFamilyProperty, "TextFont"));
            formDatePickerStyle.Setters.Add(Valor(DatePicker.FontSizeProperty, Constantes.Size11));
            formDatePickerStyle.Setters.Add(Valor(View.MarginProperty, Constantes.M_xy_0_4));
            recursos.Add("FormDatePickerStyle", formDatePickerStyle);

            var formTimePickerStyle = new Style(typeof(TimePicker));
            formTimePickerStyle.Setters.Add(Recurso(recursos, TimePicker.TextColorProperty, "FormTexto2"));
            formTimePickerStyle.Setters.Add(Recurso(recursos, TimePicker.FontFamilyProperty, "TextFont"));
            formTimePickerStyle.Setters.Add(Valor(TimePicker.FontSizeProperty, Constantes.Size11));
            formTimePickerStyle.Setters.Add(Valor(View.MarginProperty, Constantes.M_xy_0_4));
            recursos.Add("FormTimePickerStyle", formTimePickerStyle);

            var formPickerStyle = new Style(typeof(Picker));
            formPickerStyle.Setters.Add(Recurso(recursos, Picker.TextColorProperty, "FormTexto2"));
            formPickerStyle.Setters.Add(Recurso(recursos, Picker.FontFamilyProperty, "TextFont"));
            formPickerStyle.Setters.Add(Valor(Picker.FontSizeProperty, Constantes.Size11));
            formPickerStyle.Setters.Add(Valor(View.MarginProperty, Constantes.M_xy_0_4));
            recursos.Add("FormPickerStyle", formPickerStyle);

            var formComboBoxStyle = new Style(typeof(Controls.FormComboBox));
            formComboBoxStyle.Setters.Add(Recurso(recursos, Controls.FormComboBox.TextColorProperty, "FormTexto2"));
            formComboBoxStyle.Setters.Add(Recurso(recursos, Controls.FormComboBox.FontFamilyProperty, "TextFont"));
            formComboBoxStyle.Setters.Add(Valor(Controls.FormComboBox.FontSizeProperty, Constantes.Size11));
            formComboBoxStyle.Setters.Add(Valor(VisualElement.MinimumHeightRequestProperty, Constantes.Size40));
            formComboBoxStyle.Setters.Add(Valor(View.MarginProperty, Constantes.M_xy_0_4));
            recursos.Add("FormComboBoxStyle", formComboBoxStyle);

            var menuEntryStyle = new Style(typeof(Entry));
            menuEntryStyle.Setters.Add(Recurso(recursos, Entry.TextColorProperty, "MenuTexto"));
            menuEntryStyle.Setters.Add(Recurso(recursos, Entry.FontFamilyProperty, "TextFont"));
            menuEntryStyle.Setters.Add(Valor(Entry.FontSizeProperty, Constantes.Size12));
            recursos.Add("MenuEntryStyle", menuEntryStyle);

            var botonStyle = new Style(typeof(Button));
            botonStyle.Setters.Add(Valor(Button.TextColorProperty, Color.Black));
            botonStyle.Setters.Add(Recurso(recursos, VisualElement.BackgroundColorProperty, "FormBoton"));
            botonStyle.Setters.Add(Recurso(recursos, Button.FontFamilyProperty, "TextFont"));
            botonStyle.Setters.Add(Valor(Button.FontSizeProperty, Constantes.Size14));
            botonStyle.Setters.Add(Valor(VisualElement.HeightRequestProperty, Constantes.Size40));
            botonStyle.Setters.Add(Valor(View.MarginProperty, Constantes.M_xy_0_10));
            recursos.Add("BotonStyle", botonStyle);

            // CONVERTIDORES
            recursos.Add("MayusculasConverter", new StringMayusculasConverter());

            // PLANTILLAS
            recursos.Add("ToolbarTemplate", new ControlTemplate(LoadDataTemplate));
        }

        private static OnPlatform<string> FuentePlataforma(string android, string ios)
        {
            var fuente = new OnPlatform<string>();
            // Only Android and iOS entries are added, so any other platform gets no font family
            // value.
            fuente.Platforms.Add(new On { Platform = new List<string> { Device.Android }, Value = android });
            fuente.Platforms.Add(new On { Platform = new List<string> { Device.iOS }, Value = ios });
            return fuente;
        }

        private static Setter Recurso(ResourceDictionary recursos, BindableProperty propiedad, string clave)
        {
            return new Setter { Property = propiedad, Value = recursos[clave] };
        }

        private static Setter Valor(BindableProperty propiedad, object valor)
        {
            return new Setter { Property = propiedad, Value = valor };
        }

        #endregion
    }

    // COMPARTIR UNIDAD TIME
    internal static class UTime
    {
        internal static int EsnUnd { get; set; }
        internal static string BuildUnd { get; set; }
        internal static string VersionUnd { get; set; }
        internal static double DUnd { get; set; }
        internal static string VersionUndGps { get; set; } = "V1.0";
        internal static int _gtc8;
    }
}

/*
 * Builds the customer-data form in code: a scrolling stack of labelled entries, a birth-date
 * picker, three combo boxes, a password link, terms and advertising checkboxes and a save button.
 * Texts bind to "Recursos[...]" paths, and inputs bind two-way to the page's binding context,
 * which this code never sets. Styles and colors come from the application resources by key.
 */
using Pegasus.Griffin.Controls;
using Pegasus.Griffin.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pegasus.Griffin.Views
{
    public partial class DatosCliente : ToolbarPage
    {
        FormRoundEntry IdEntry;
        FormRoundEntry NombreEntry;
        FormRoundEntry ApellidoEntry;
        FormRoundEntry NIFEntry;
        FormRoundEntry TelefonoEntry;
        FormRoundEntry MailEntry;
        FormRoundEntry MailConfEntry;
        FormComboBox PaisPicker;
        FormComboBox ProvinciaPicker;
        FormComboBox PuebloPicker;
        FormRoundEntry CPEntry;
        Label ChangePassLabel;
        StackLayout TerminosLayout;
        StackLayout AceptaPublicidadCheckbox;
        RoundButton GuardarBtn;

        public DatosCliente()
        {
            // Builds every control and assigns the fields, which stay null until this runs.
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            var layout = new StackLayout
            {
                BackgroundColor = (Color)Recurso("FormFondo"),
                Padding = Constantes.M_all_20_0_20_20,
                Spacing = 0
            };

            layout.Children.Add(new FormTitulo());

            layout.Children.Add(CrearEtiqueta("Recursos[MisDatos_Numero]"));
            IdEntry = CrearEntry("NumeroCliente");
            IdEntry.IsEnabled = false;
            layout.Children.Add(IdEntry);

            layout.Children.Add(CrearEtiqueta("Recursos[Registro_Nombre]"));
            NombreEntry = CrearEntry("NombreCliente");
            layout.Children.Add(NombreEntry);

            layout.Children.Add(CrearEtiqueta("Recursos[Registro_Apellido]"));
            ApellidoEntry = CrearEntry("ApellidoCliente");
            layout.Children.Add(ApellidoEntry);

            layout.Children.Add(CrearEtiqueta("Recursos[Registro_NIF]"));
            NIFEntry = CrearEntry("NIFCliente", "Recursos[Registro_NIFPlaceholder]");
            layout.Children.Add(NIFEntry);

            layout.Children.Add(CrearEtiqueta("Recursos[Registro_Fecha]"));
            var fechaPicker = new FormRoundDatePicker
            {
                TextColor = (Color)Recurso("FormTexto2"),
                Style = (Style)Recurso("FormDatePickerStyle"),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            fechaPicker.SetBinding(DatePicker.MaximumDateProperty, "FechaMaxima");
            fechaPicker.SetBinding(DatePicker.DateProperty, "FechaNacimiento", BindingMode.TwoWay);
            layout.Children.Add(fechaPicker);

            layout.Children.Add(CrearEtiqueta("Recursos[Registro_Telefono]"));
            TelefonoEntry = CrearEntry("TelefonoCliente", "Recursos[Registro_TelPlaceholder]");
            TelefonoEntry.Keyboard = Keyboard.Telephone;
            layout.Children.Add(TelefonoEntry);

            layout.Children.Add(CrearEtiqueta("Recursos[Registro_Mail]"));
            MailEntry = CrearEntry("EmailCliente", "Recursos[Registro_MailPlaceholder]");
            MailEntry.Keyboard = Keyboard.Email;
            layout.Children.Add(MailEntry);

            layout.Children.Add(CrearEtiqueta("Recursos[Registro_MailConfirmacion]"));
            MailConfEntry = CrearEntry("ConfirmaEmail", "Recursos[Registro_MailPlaceholder]");
            MailConfEntry.Keyboard = Keyboard.Email;
            layout.Children.Add(MailConfEntry);

            layout.Children.Add(CrearEtiqueta("Recursos[Registro_InfoCiudad]", "FormTextStyle"));

            layout.Children.Add(CrearEtiqueta("Recursos[Registro_Pais]"));
            PaisPicker = CrearCombo("Pais");
            layout.Children.Add(PaisPicker);

            layout.Children.Add(CrearEtiqueta("Recursos[Registro_Provincia]"));
            ProvinciaPicker = CrearCombo("Provincia");
            layout.Children.Add(ProvinciaPicker);

            layout.Children.Add(CrearEtiqueta("Recursos[Registro_Ciudad]"));
            PuebloPicker = CrearCombo("Ciudad");
            layout.Children.Add(PuebloPicker);

            layout.Children.Add(CrearEtiqueta("Recursos[Registro_CodigoPostal]"));
            CPEntry = CrearEntry("CodigoPostal");
            layout.Children.Add(CPEntry);

            ChangePassLabel = new Label
            {
                Style = (Style)Recurso("FormLabelStyle"),
                TextColor = (Color)Recurso("Enlace"),
                TextDecorations = TextDecorations.Underline,
                HorizontalOptions = LayoutOptions.Center,
                Margin = Constantes.M_xy_0_12,
                FontAttributes = FontAttributes.Bold
            };
            ChangePassLabel.SetBinding(Label.TextProperty, "Recursos[MisDatos_Contrasena]");
            var cambiarTap = new TapGestureRecognizer();
            cambiarTap.Tapped += CambiarBtnClicked;
            ChangePassLabel.GestureRecognizers.Add(cambiarTap);
            layout.Children.Add(ChangePassLabel);

            TerminosLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HeightRequest = Constantes.Size30
            };
            var terminosCheck = new CheckBox
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Color = (Color)Recurso("MenuFondo")
            };
            terminosCheck.SetBinding(CheckBox.IsCheckedProperty, "AceptarTerminos", BindingMode.TwoWay);
            TerminosLayout.Children.Add(terminosCheck);

            var condiciones1 = CrearEtiqueta("Recursos[Registro_Condiciones1]", "FormTextStyle");
            condiciones1.VerticalOptions = LayoutOptions.Center;
            TerminosLayout.Children.Add(condiciones1);

            var condiciones2 = CrearEtiqueta("Recursos[Registro_Condiciones2]", "FormTextStyle");
            condiciones2.TextColor = (Color)Recurso("Enlace");
            condiciones2.VerticalOptions = LayoutOptions.Center;
            condiciones2.TextDecorations = TextDecorations.Underline;
            condiciones2.FontAttributes = FontAttributes.Bold;
            var terminosTap = new TapGestureRecognizer();
            terminosTap.Tapped += MostrarTerminos;
            condiciones2.GestureRecognizers.Add(terminosTap);
            TerminosLayout.Children.Add(condiciones2);
            layout.Children.Add(TerminosLayout);

            AceptaPublicidadCheckbox = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HeightRequest = Constantes.Size40
            };
            var publicidadCheck = new CheckBox
            {
                WidthRequest = Constantes.Size24,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Color = (Color)Recurso("MenuFondo")
            };
            publicidadCheck.SetBinding(CheckBox.IsCheckedProperty, "AceptarPublicidad", BindingMode.TwoWay);
            AceptaPublicidadCheckbox.Children.Add(publicidadCheck);

            var publicidadLabel = CrearEtiqueta("Recursos[Registro_Publicidad]", "FormTextStyle");
            publicidadLabel.VerticalOptions = LayoutOptions.Center;
            AceptaPublicidadCheckbox.Children.Add(publicidadLabel);
            layout.Children.Add(AceptaPublicidadCheckbox);

            GuardarBtn = new RoundButton
            {
                Style = (Style)Recurso("BotonStyle")
            };
            GuardarBtn.SetBinding(Button.TextProperty, "Recursos[Guardar]");
            GuardarBtn.Clicked += GuardarBtnClicked;
            layout.Children.Add(GuardarBtn);

            Content = new ScrollView { Content = layout };
        }

        static object Recurso(string clave)
        {
            // A missing key throws, and callers cast the result, so the stored type must match.
            return Application.Current.Resources[clave];
        }

        static Label CrearEtiqueta(string ruta, string estilo = "FormLabelStyle")
        {
            var etiqueta = new Label { Style = (Style)Recurso(estilo) };
            etiqueta.SetBinding(Label.TextProperty, ruta);
            return etiqueta;
        }

        static FormRoundEntry CrearEntry(string ruta, string rutaPlaceholder = null)
        {
            var entry = new FormRoundEntry { Style = (Style)Recurso("FormEntryStyle") };
            // Without a path, no placeholder binding is made.
            if (rutaPlaceholder != null)
                entry.SetBinding(Entry.PlaceholderProperty, rutaPlaceholder);
            entry.SetBinding(Entry.TextProperty, ruta, BindingMode.TwoWay);
            return entry;
        }

        static FormComboBox CrearCombo(string ruta)
        {
            var combo = new FormComboBox { Style = (Style)Recurso("FormComboBoxStyle") };
            // Binds the selected position, not the item itself.
            combo.SetBinding(FormComboBox.SelectedIndexProperty, ruta, BindingMode.TwoWay);
            return combo;
        }
    }
}

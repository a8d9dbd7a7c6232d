/*
 * Builds the monthly contract purchase page in code: a title row above a scrolling stack of
 * contract dates, pickers, a terms checkbox, a secondary plate list with an add button, the price
 * and a buy button. Texts, visibility and enabled states bind by path to the binding context, and
 * taps and clicks go to this class's handlers.
 */
using System;
using Pegasus.Griffin.Controls;
using Pegasus.Griffin.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pegasus.Griffin.Views
{
    public partial class ComprarAbonoMensual : ToolbarPage
    {
        private FormComboBox MesPicker;
        private FormComboBox RenovacionPicker;
        private FormComboBox MatriculasPicker;
        private ListView PlatesView;
        private FormComboBox PlatePicker;
        private RoundButton AddButton;
        private RoundButton ComprarBtn;

        private void InitializeComponent()
        {
            var fondo = new Grid
            {
                BackgroundColor = Recurso<Color>("FormFondo"),
                Padding = Constantes.M_all_20_0_20_20
            };
            fondo.RowDefinitions.Add(new RowDefinition { Height = Constantes.Size40 });
            fondo.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var titulo = new FormTitulo();
            Colocar(fondo, titulo, 0, 0);

            var contenido = new StackLayout
            {
                BackgroundColor = Recurso<Color>("FormFondo"),
                Spacing = 0
            };

            // Fechas del contrato, mes y renovación
            var datos = new Grid { RowSpacing = 0 };
            datos.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            datos.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            datos.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            datos.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var activacion = Etiqueta("Recursos[Contrato_Activacion]", "FormLabelStyle");
            activacion.HorizontalOptions = LayoutOptions.FillAndExpand;
            Colocar(datos, activacion, 0, 0);

            var caducidad = Etiqueta("Recursos[Contrato_Caducidad]", "FormLabelStyle");
            caducidad.HorizontalOptions = LayoutOptions.FillAndExpand;
            Colocar(datos, caducidad, 0, 1);

            var fechaInicio = Etiqueta("FechaInicio", "FormLabelStyle");
            fechaInicio.HorizontalOptions = LayoutOptions.FillAndExpand;
            fechaInicio.VerticalOptions = LayoutOptions.Center;
            fechaInicio.TextColor = Color.Black;
            Colocar(datos, fechaInicio, 1, 0);

            var fechaCaducidad = Etiqueta("FechaCaducidad", "FormLabelStyle");
            fechaCaducidad.HorizontalOptions = LayoutOptions.FillAndExpand;
            fechaCaducidad.VerticalOptions = LayoutOptions.Center;
            fechaCaducidad.TextColor = Color.Black;
            Colocar(datos, fechaCaducidad, 1, 1);

            var mes = Etiqueta("Recursos[Contrato_Mes]", "FormLabelStyle");
            Colocar(datos, mes, 2, 0);

            MesPicker = Selector("Recursos[Contrato_Mes]");
            Colocar(datos, MesPicker, 3, 0);

            var renovacion = Etiqueta("Recursos[Contrato_RenovacionAutomatica]", "FormLabelStyle");
            Colocar(datos, renovacion, 2, 1);

            RenovacionPicker = Selector("Recursos[Contrato_RenovacionAutomatica]");
            Colocar(datos, RenovacionPicker, 3, 1);

            contenido.Children.Add(datos);

            // Matrícula principal
            contenido.Children.Add(Etiqueta("Recursos[Contrato_Matricula]", "FormLabelStyle"));

            MatriculasPicker = Selector("Recursos[Contrato_Matricula]");
            contenido.Children.Add(MatriculasPicker);

            // Aceptación de términos
            var terminos = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = Constantes.M_xy_0_3
            };

            var aceptar = new CheckBox
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Color = Recurso<Color>("MenuFondo")
            };
            aceptar.SetBinding(CheckBox.IsCheckedProperty, "AceptarTerminos", BindingMode.TwoWay);
            terminos.Children.Add(aceptar);

            var verTerminos = Etiqueta("Recursos[Contrato_AceptarTerminos]", "FormLabelStyle");
            verTerminos.TextColor = Recurso<Color>("Enlace");
            verTerminos.VerticalOptions = LayoutOptions.Center;
            verTerminos.TextDecorations = TextDecorations.Underline;
            verTerminos.FontAttributes = FontAttributes.Bold;
            var tapTerminos = new TapGestureRecognizer();
            tapTerminos.Tapped += VerTerminos;
            verTerminos.GestureRecognizers.Add(tapTerminos);
            terminos.Children.Add(verTerminos);

            contenido.Children.Add(terminos);

            // Matrículas secundarias
            var otrasMatriculas = Etiqueta("Recursos[Contrato_OtrasMatriculas]", "FormLabelStyle");
            otrasMatriculas.FontAttributes = FontAttributes.Bold;
            otrasMatriculas.FontSize = Constantes.Size14;
            contenido.Children.Add(otrasMatriculas);

            var infoSuplementos = new Span
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = Constantes.Size12
            };
            infoSuplementos.SetBinding(Span.TextProperty, "SupplementsInfo");

            var masInfo = new Span
            {
                TextColor = Recurso<Color>("Enlace"),
                TextDecorations = TextDecorations.Underline,
                FontSize = Constantes.Size12
            };
            masInfo.SetBinding(Span.TextProperty, "Recursos[Contrato_Mas]");

            var textoSuplementos = new FormattedString();
            textoSuplementos.Spans.Add(infoSuplementos);
            textoSuplementos.Spans.Add(new Span { Text = " " });
            textoSuplementos.Spans.Add(masInfo);

            var suplementos = new Label
            {
                Style = Recurso<Style>("FormTextStyle"),
                FormattedText = textoSuplementos
            };
            var tapInfo = new TapGestureRecognizer();
            tapInfo.Tapped += MostrarInfo;
            suplementos.GestureRecognizers.Add(tapInfo);
            contenido.Children.Add(suplementos);

            var matriculas = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                HeightRequest = Constantes.Size140
            };
            matriculas.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            matriculas.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            matriculas.RowDefinitions.Add(new RowDefinition { Height = Constantes.Size10 });
            matriculas.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            matriculas.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            matriculas.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            PlatesView = new ListView
            {
                RowHeight = Constantes.Height35,
                BackgroundColor = Recurso<Color>("FormLista"),
                SeparatorColor = Color.Transparent
            };
            PlatesView.SetBinding(VisualElement.IsVisibleProperty, "Suplementos");
            PlatesView.ItemTemplate = new DataTemplate(CrearCeldaMatricula);
            Colocar(matriculas, PlatesView, 0, 0);
            Grid.SetRowSpan(PlatesView, 4);

            PlatePicker = Selector("Recursos[Contrato_Matricula]");
            PlatePicker.Margin = Constantes.M_xy_10_2;
            PlatePicker.SetBinding(FormComboBox.IsEnabledProperty, "PuedeAgregarSecundarias");
            Colocar(matriculas, PlatePicker, 1, 1);

            AddButton = new RoundButton
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Style = Recurso<Style>("BotonStyle"),
                Margin = Constantes.M_xy_10_2
            };
            AddButton.Clicked += AgregarMatricula;
            AddButton.SetBinding(VisualElement.IsEnabledProperty, "PuedeAgregarSecundarias");
            AddButton.SetBinding(Button.TextProperty, "Recursos[Contrato_AgregarSuplemento]");
            Colocar(matriculas, AddButton, 2, 1);
            Grid.SetRowSpan(AddButton, 2);

            contenido.Children.Add(matriculas);

            // Precio y compra
            var compra = new StackLayout { Orientation = StackOrientation.Horizontal };

            var precio = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Margin = Constantes.M_all_0_0_30_0
            };
            precio.Children.Add(Etiqueta("Recursos[Contrato_Precio]", "FormLabelStyle"));

            var importe = Etiqueta("Precio", "FormTextStyle");
            importe.FontSize = Constantes.Size12;
            importe.Margin = Constantes.M_all_20_0_0_0;
            precio.Children.Add(importe);

            compra.Children.Add(precio);

            ComprarBtn = new RoundButton
            {
                Style = Recurso<Style>("BotonStyle"),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            ComprarBtn.SetBinding(Button.TextProperty, "Recursos[Contrato_Comprar]");
            ComprarBtn.Clicked += PagarContrato;
            compra.Children.Add(ComprarBtn);

            contenido.Children.Add(compra);

            contenido.Children.Add(new BoxView
            {
                BackgroundColor = Recurso<Color>("FormSeparador"),
                HeightRequest = 1d
            });

            // Descripción y aparcamientos
            contenido.Children.Add(Etiqueta("Recursos[Contrato_Descripcion]", "FormLabelStyle"));
            contenido.Children.Add(Etiqueta("Descripcion", "FormTextStyle"));

            var usable = Etiqueta("Recursos[Contrato_Usable]", "FormLabelStyle");
            usable.TextColor = Recurso<Color>("Enlace");
            usable.TextDecorations = TextDecorations.Underline;
            usable.FontAttributes = FontAttributes.Bold;
            var tapAparcamientos = new TapGestureRecognizer();
            tapAparcamientos.Tapped += VerAparcamientos;
            usable.GestureRecognizers.Add(tapAparcamientos);
            contenido.Children.Add(usable);

            contenido.Children.Add(Etiqueta("Recursos[Contratos_InfoDesactivar]", "FormLabelStyle"));

            var scroll = new ScrollView { Content = contenido };
            Colocar(fondo, scroll, 1, 0);

            Content = fondo;
        }

        private static T Recurso<T>(string clave)
        {
            Application.Current.Resources.TryGetValue(clave, out var valor);
            // A missing key leaves valor null, so the cast yields null for Style but throws when T
            // is a value type such as Color.
            return (T)valor;
        }

        private static Label Etiqueta(string ruta, string estilo)
        {
            var etiqueta = new Label { Style = Recurso<Style>(estilo) };
            etiqueta.SetBinding(Label.TextProperty, ruta);
            return etiqueta;
        }

        private static FormComboBox Selector(string ruta)
        {
            var selector = new FormComboBox
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Style = Recurso<Style>("FormComboBoxStyle")
            };
            selector.SetBinding(FormComboBox.TitleProperty, ruta);
            return selector;
        }

        /// <summary>
        /// Row and column are attached before the view is added, so the grid places it in that
        /// cell.
        /// </summary>
        private static void Colocar(Grid grid, View vista, int fila, int columna)
        {
            Grid.SetRow(vista, fila);
            Grid.SetColumn(vista, columna);
            grid.Children.Add(vista);
        }
    }
}

/*
 * Builds the AnularMultas page in code: a title row above a body with two info labels, four
 * colored status legends, a MultaCelda list overlaid by a no-data label, and arrows wired to
 * PaginaAnterior and PaginaSiguiente. Texts bind to keys of Recursos on the binding context, while
 * colors, styles and fonts come from application resources through Recurso.
 */
using Pegasus.Griffin;
using Pegasus.Griffin.Controls;
using Pegasus.Griffin.Models;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pegasus.Griffin.Views
{
    public partial class AnularMultas : ToolbarPage
    {
        private AnularMultas Page;
        private Grid grdLayout;
        /// <summary>
        /// Its HeightRequest is bound to grdLayout's Height, so the list follows the grid cell it
        /// shares with the no-data label.
        /// </summary>
        private ListView MultasView;

        private void InitializeComponent()
        {
            var raiz = new Grid
            {
                BackgroundColor = (Color)Recurso("FormFondo"),
                Padding = Constantes.M_all_20_0_20_20
            };
            raiz.RowDefinitions.Add(new RowDefinition { Height = Constantes.Size40 });
            raiz.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var titulo = new FormTitulo();
            Grid.SetRow(titulo, 0);
            raiz.Children.Add(titulo);

            var contenido = new StackLayout
            {
                BackgroundColor = (Color)Recurso("FormFondo"),
                Spacing = 0
            };
            Grid.SetRow(contenido, 1);

            var info1 = new Label
            {
                Style = (Style)Recurso("FormTextStyle"),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            info1.SetBinding(Label.TextProperty, "Recursos[Multas_Info1]");
            contenido.Children.Add(info1);

            var info2 = new Label
            {
                Style = (Style)Recurso("FormTextStyle"),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            info2.SetBinding(Label.TextProperty, "Recursos[Multas_Info2]");
            contenido.Children.Add(info2);

            contenido.Children.Add(CrearLeyendaEstado("Multas_EstadoAnulada", "Multas_ExplicacionAnulada", "MenuVerde"));
            contenido.Children.Add(CrearLeyendaEstado("Multas_EstadoEmitida", "Multas_ExplicacionEmitida", "MenuNaranja"));
            contenido.Children.Add(CrearLeyendaEstado("Multas_EstadoEnviada", "Multas_ExplicacionEnviada", "MenuRojo"));
            contenido.Children.Add(CrearLeyendaEstado("Multas_EstadoInvalidada", "Multas_ExplicacionInvalidada", "FormTexto1"));

            var cabecera = new Grid
            {
                MinimumHeightRequest = Constantes.Size20
            };
            cabecera.Children.Add(new BoxView
            {
                BackgroundColor = (Color)Recurso("FormSeparador"),
                HeightRequest = Constantes.Size20,
                HorizontalOptions = LayoutOptions.FillAndExpand
            });
            var tituloMultas = new Label
            {
                Style = (Style)Recurso("MenuLabelStyle"),
                FontSize = Constantes.Size11,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            tituloMultas.SetBinding(Label.TextProperty, "Recursos[Multas_Multas]");
            cabecera.Children.Add(tituloMultas);
            contenido.Children.Add(cabecera);

            grdLayout = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            MultasView = new ListView
            {
                RowHeight = Constantes.Height60,
                BackgroundColor = (Color)Recurso("FormLista"),
                SeparatorColor = Color.Transparent,
                ItemTemplate = new DataTemplate(typeof(MultaCelda))
            };
            MultasView.SetBinding(VisualElement.HeightRequestProperty, new Binding("Height", source: grdLayout));
            grdLayout.Children.Add(MultasView);

            var sinDatos = new Label
            {
                Style = (Style)Recurso("FormLabelStyle"),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            sinDatos.SetBinding(Label.TextProperty, "Recursos[NoDatos]");
            sinDatos.SetBinding(VisualElement.IsVisibleProperty, "NoData");
            sinDatos.SetBinding(VisualElement.IsEnabledProperty, "NoData");
            grdLayout.Children.Add(sinDatos);
            contenido.Children.Add(grdLayout);

            var paginacion = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };
            Grid.SetRow(paginacion, 2);

            var anterior = new Label
            {
                Style = (Style)Recurso("FormIconStyle"),
                Text = "\uF104",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = Constantes.M_all_0_0_0_5min
            };
            var tapAnterior = new TapGestureRecognizer();
            tapAnterior.Tapped += PaginaAnterior;
            anterior.GestureRecognizers.Add(tapAnterior);
            paginacion.Children.Add(anterior);

            var paginaActual = new Label
            {
                Style = (Style)Recurso("FormLabelStyle"),
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = Constantes.M_all_5_5_0_0
            };
            paginaActual.SetBinding(Label.TextProperty, "PaginaActual");
            paginacion.Children.Add(paginaActual);

            paginacion.Children.Add(new Label
            {
                Style = (Style)Recurso("FormLabelStyle"),
                Text = "/",
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = Constantes.M_all_0_5_0_0
            });

            var paginas = new Label
            {
                Style = (Style)Recurso("FormLabelStyle"),
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = Constantes.M_all_0_5_5_0
            };
            paginas.SetBinding(Label.TextProperty, "Paginas");
            paginacion.Children.Add(paginas);

            var siguiente = new Label
            {
                Style = (Style)Recurso("FormIconStyle"),
                Text = "\uF105",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = Constantes.M_all_0_0_0_5min
            };
            var tapSiguiente = new TapGestureRecognizer();
            tapSiguiente.Tapped += PaginaSiguiente;
            siguiente.GestureRecognizers.Add(tapSiguiente);
            paginacion.Children.Add(siguiente);

            contenido.Children.Add(paginacion);
            raiz.Children.Add(contenido);

            Page = this;
            Content = raiz;
        }

        private static Label CrearLeyendaEstado(string claveEstado, string claveExplicacion, string claveColorEstado)
        {
            // The TextFont resource is cast to OnPlatform<string>, then converted to the string
            // for the running platform.
            var estado = new Span
            {
                FontFamily = (string)(OnPlatform<string>)Recurso("TextFont"),
                FontSize = Constantes.Size11,
                FontAttributes = FontAttributes.Bold,
                TextColor = (Color)Recurso(claveColorEstado)
            };
            estado.SetBinding(Span.TextProperty, "Recursos[" + claveEstado + "]");

            var separador = new Span
            {
                Text = ": ",
                FontFamily = (string)(OnPlatform<string>)Recurso("TextFont"),
                FontSize = Constantes.Size11,
                TextColor = (Color)Recurso("FormTexto2")
            };

            var explicacion = new Span
            {
                FontFamily = (string)(OnPlatform<string>)Recurso("TextFont"),
                FontSize = Constantes.Size11,
                TextColor = (Color)Recurso("FormTexto2")
            };
            explicacion.SetBinding(Span.TextProperty, "Recursos[" + claveExplicacion + "]");

            var texto = new FormattedString();
            texto.Spans.Add(estado);
            texto.Spans.Add(separador);
            texto.Spans.Add(explicacion);

            return new Label { FormattedText = texto };
        }

        /// <summary>
        /// Callers cast the result, so a stored value of another type throws InvalidCastException.
        /// </summary>
        private static object Recurso(string clave)
        {
            return Application.Current.Resources[clave];
        }
    }
}

// Stands in for the phone's screen: what the person sees of the page on top (popup > navigation
// page), as lines of text, and the elements on it that the person can name in a command.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Maps.Android;
using Xamarin.Forms.Platform.Android;
using ZXing.Net.Mobile.Forms;

namespace Movil
{
    /// <summary>One thing on the screen: what it is, its name (x:Name or field), its text, and for
    /// a list row the list and the row number (from 1).</summary>
    public sealed class Elemento
    {
        public object Objeto { get; set; }
        public string Tipo { get; set; }
        public string Nombre { get; set; }
        public string Texto { get; set; }
        public ListView Lista { get; set; }
        public int Fila { get; set; }
        public Cell Celda { get; set; }
        public bool Tocable { get; set; }
    }

    /// <summary>A picture of the screen taken on the UI thread.</summary>
    public sealed class Pantalla
    {
        public Page Pagina { get; private set; }
        public List<Elemento> Elementos { get; } = new List<Elemento>();
        public IReadOnlyList<AlertArguments> Dialogos { get; private set; }
        readonly StringBuilder texto = new StringBuilder();
        Platform plataforma;
        readonly Dictionary<object, string> nombres = new Dictionary<object, string>(ReferenceEqualityComparer.Instance);

        public override string ToString() => texto.ToString();

        /// <summary>The page the person sees on top: the last popup, else the current page of the
        /// main page.</summary>
        public static Page PaginaArriba(Platform plataforma) =>
            (Page)PopupNavigation.Instance.PopupStack.LastOrDefault() ?? plataforma.VisiblePage;

        public static Pantalla Tomar(Platform plataforma)
        {
            var p = new Pantalla { Pagina = PaginaArriba(plataforma), Dialogos = plataforma.Dialogs.ToList(), plataforma = plataforma };
            p.Dibujar();
            return p;
        }

        void Dibujar()
        {
            if (Pagina == null)
            {
                texto.AppendLine("== (no page) ==");
            }
            else
            {
                Nombrar(Pagina);
                var clase = Pagina is PopupPage ? "popup" : "page";
                var titulo = string.IsNullOrEmpty(Pagina.Title) ? "" : ": " + Pagina.Title;
                texto.AppendLine($"== {clase} {Pagina.GetType().Name}{titulo} ==");
                Recorrer(Pagina, null, 0, false);
            }
            foreach (var dialogo in Dialogos)
                texto.AppendLine(DescribirDialogo(dialogo));
        }

        public static string DescribirDialogo(AlertArguments a) =>
            $"alert  \"{a.Title}\" \"{a.Message}\" " + string.Join(" ", new[] { a.Accept, a.Cancel }.Where(b => b != null).Select(b => $"[{b}]"));

        /// <summary>Names the fields (x:Name or fields of pages built in code) of the element's
        /// class and its bases declared outside Xamarin.Forms.</summary>
        void Nombrar(object objeto)
        {
            for (var tipo = objeto.GetType(); tipo != null && !tipo.Assembly.GetName().Name.StartsWith("Xamarin.Forms.Core"); tipo = tipo.BaseType)
            {
                foreach (var campo in tipo.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!typeof(Element).IsAssignableFrom(campo.FieldType))
                        continue;
                    if (campo.GetValue(objeto) is object valor && !nombres.ContainsKey(valor) && !campo.Name.Contains('<'))
                        nombres[valor] = campo.Name;
                }
            }
        }

        string Nombre(object objeto)
        {
            if (nombres.TryGetValue(objeto, out var nombre))
                return nombre;
            return objeto is Element e && !string.IsNullOrEmpty(e.StyleId) && e.StyleId != e.GetType().FullName ? e.StyleId : null;
        }

        void Recorrer(Element elemento, ListView lista, int fila, bool tocable)
        {
            if (elemento is VisualElement visual && !visual.IsVisible)
                return;
            if (elemento != Pagina && elemento.GetType().Assembly != typeof(View).Assembly && elemento is not Page)
                Nombrar(elemento);
            tocable = tocable || (elemento is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any());
            var nombre = Nombre(elemento);
            var apagado = elemento is VisualElement ve && !ve.IsEnabled ? " (disabled)" : "";
            var n = nombre == null ? "" : nombre + " ";
            switch (elemento)
            {
                case Label label:
                    var textoLabel = Glifos(label.FormattedText?.ToString() ?? label.Text);
                    tocable = tocable || (label.FormattedText?.Spans.Any(s => s.GestureRecognizers.Count > 0) ?? false);
                    if (!string.IsNullOrWhiteSpace(textoLabel))
                        Anotar(label, tocable ? "link" : "label", nombre, textoLabel, $"\"{Linea(textoLabel)}\"", lista, fila, tocable);
                    return;
                case Button boton:
                    Anotar(boton, "button", nombre, Glifos(boton.Text), $"{n}[{Glifos(boton.Text)}]{apagado}", lista, fila, true);
                    return;
                case Entry entrada:
                    // A box with no name and no placeholder is read by the label above it.
                    var rotuloEntrada = nombre == null && string.IsNullOrEmpty(entrada.Placeholder) ? TextoVecino(entrada, true) : null;
                    Anotar(entrada, "entry", nombre, rotuloEntrada ?? entrada.Placeholder, $"{n}{(rotuloEntrada == null ? "" : rotuloEntrada + " ")}\"{entrada.Placeholder}\" = {Escrito(entrada.Text, entrada.IsPassword)}{apagado}", lista, fila, false);
                    return;
                case Picker picker:
                    var elegido = picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "-";
                    var opciones = picker.Items.Count == 0 ? "" : " (" + string.Join(" | ", picker.Items.Take(12)) + (picker.Items.Count > 12 ? " | ..." : "") + ")";
                    Anotar(picker, "picker", nombre, picker.Title, $"{n}\"{picker.Title}\" = {elegido}{opciones}{apagado}", lista, fila, false);
                    return;
                case DatePicker fecha:
                    var rotuloFecha = nombre ?? TextoVecino(fecha, true);
                    // The date is always written as yyyy-MM-dd, whatever the picker's Format says,
                    // whereas a Xamarin.Forms DatePicker displays its date in that Format.
                    Anotar(fecha, "date", nombre, rotuloFecha, $"{(rotuloFecha == null ? "" : rotuloFecha + " ")}= {fecha.Date:yyyy-MM-dd}{apagado}", lista, fila, false);
                    return;
                case TimePicker hora:
                    var rotuloHora = nombre ?? TextoVecino(hora, true);
                    // The time is always written as hh:mm, ignoring the picker's Format, which a
                    // Xamarin.Forms TimePicker uses for its displayed time.
                    Anotar(hora, "time", nombre, rotuloHora, $"{(rotuloHora == null ? "" : rotuloHora + " ")}= {hora.Time:hh\\:mm}{apagado}", lista, fila, false);
                    return;
                case Switch interruptor:
                    var rotulo = nombre ?? TextoVecino(interruptor);
                    Anotar(interruptor, "switch", nombre, rotulo, $"{(rotulo == null ? "" : rotulo + " ")}= {(interruptor.IsToggled ? "on" : "off")}{apagado}", lista, fila, true);
                    return;
                case CheckBox casilla:
                    var etiqueta = nombre ?? TextoVecino(casilla);
                    Anotar(casilla, "check", nombre, etiqueta, $"{(etiqueta == null ? "" : etiqueta + " ")}= {(casilla.IsChecked ? "[x]" : "[ ]")}{apagado}", lista, fila, true);
                    return;
                case ActivityIndicator indicador:
                    if (indicador.IsRunning)
                        Anotar(indicador, "busy", nombre, null, "(working)", lista, fila, false);
                    return;
                case WebView web:
                    // Only a URL source is shown, and as its address; any other source gives an
                    // empty line, where a real web view renders the page.
                    var fuente = (web.Source as UrlWebViewSource)?.Url ?? "";
                    Anotar(web, "web", nombre, fuente, $"{n}{fuente}", lista, fila, false);
                    return;
                case ZXingScannerView camara:
                    // In place of a camera preview the scanner shows only whether it is scanning.
                    Anotar(camara, "camera", nombre, nombre, $"{n}{(camara.IsScanning ? "scanning (use: scan TEXT)" : "not scanning")}", lista, fila, false);
                    return;
                case ZXingBarcodeImageView qr:
                    // In place of a drawn barcode the view shows its value and, once encoded, the
                    // matrix size.
                    Anotar(qr, "qr", nombre, qr.BarcodeValue, $"{n}{qr.BarcodeValue}" + (qr.Matrix == null ? "" : $" ({qr.Matrix.Width}x{qr.Matrix.Height} encoded)"), lista, fila, false);
                    return;
                case Map mapa:
                    var region = mapa.VisibleRegion;
                    // In place of map tiles the map shows its pin count and visible region, and
                    // each pin gets its own line below.
                    var centro = region == null ? "" : FormattableString.Invariant($", centred on ({region.Center.Latitude:0.#####}, {region.Center.Longitude:0.#####}), radius {region.Radius.Kilometers:0.###} km");
                    Anotar(mapa, "map", nombre, nombre, $"{n}{mapa.Pins.Count} pins{centro}", lista, fila, false);
                    // The renderer the app registered for the map draws each pin's marker.
                    var renderizador = Registrar.Registered.GetHandlerForObject<MapRenderer>(mapa, plataforma.Context);
                    foreach (var pin in mapa.Pins)
                    {
                        var icono = renderizador?.MarkerFor(pin).Icon?.Bitmap;
                        var marcador = icono == null ? "" : $" marker {icono.Width}x{icono.Height}";
                        Anotar(pin, "pin", Nombre(pin), pin.Label, FormattableString.Invariant($"\"{pin.Label}\" ({pin.Position.Latitude:0.#####}, {pin.Position.Longitude:0.#####}){marcador}"), lista, fila, true);
                    }
                    return;
                case ListView listView:
                    Filas(listView, nombre);
                    return;
            }
            foreach (var hijo in ((IElementController)elemento).LogicalChildren.ToList())
                Recorrer(hijo, lista, fila, tocable);
        }

        /// <summary>A list's rows as the platform builds them: the cell its TemplatedItems keeps
        /// for each item, with the item as binding context.</summary>
        void Filas(ListView lista, string nombre)
        {
            var items = lista.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            Anotar(lista, "list", nombre, nombre, $"{(nombre == null ? "" : nombre + " ")}({items.Count} rows)", null, 0, false);
            // Every item of the source gets a row, where a phone shows only the rows that fit on
            // the screen at once.
            for (int i = 0; i < items.Count; i++)
            {
                var inicio = Elementos.Count;
                var celda = lista.TemplatedItems[i];
                var fila = new Elemento { Objeto = items[i], Tipo = "row", Lista = lista, Fila = i + 1, Celda = celda, Tocable = true };
                Elementos.Add(fila);
                if (celda is ViewCell vista)
                {
                    var antes = texto.Length;
                    Recorrer(vista.View, lista, i + 1, false);
                    var dentro = Elementos.Skip(inicio + 1).Where(e => e.Texto != null && e.Tipo != "row").ToList();
                    fila.Texto = string.Join(" | ", dentro.Select(e => e.Tipo == "button" ? $"[{e.Texto}]" : Linea(e.Texto)));
                    texto.Length = antes;
                }
                // A cell that is not a ViewCell, such as a TextCell, is shown by its item's
                // ToString(), not by the text the cell itself would display.
                if (string.IsNullOrEmpty(fila.Texto))
                    fila.Texto = items[i]?.ToString();
                texto.AppendLine($"  {i + 1}. {fila.Texto}");
            }
        }

        void Anotar(object objeto, string tipo, string nombre, string textoVisible, string linea, ListView lista, int fila, bool tocable)
        {
            Elementos.Add(new Elemento { Objeto = objeto, Tipo = tipo, Nombre = nombre, Texto = textoVisible, Lista = lista, Fila = fila, Tocable = tocable });
            texto.AppendLine($"{tipo,-7}{linea}");
        }

        /// <summary>
        /// A password box shows one asterisk per character, where Android shows dots.
        /// </summary>
        static string Escrito(string valor, bool secreto) =>
            string.IsNullOrEmpty(valor) ? "\"\"" : secreto ? new string('*', valor.Length) : $"\"{valor}\"";

        static string Linea(string s) => s?.Replace("\r", "").Replace("\n", " / ");

        /// <summary>The text of the label beside a nameless switch or check box (after it) or date,
        /// time or text box (before it), which the person reads as its name.</summary>
        static string TextoVecino(View vista, bool antes = false)
        {
            var hermanos = (vista.Parent as Layout)?.Children.ToList();
            if (hermanos == null)
                return null;
            var i = hermanos.IndexOf(vista);
            var cerca = antes ? hermanos.Take(i).Reverse().Concat(hermanos.Skip(i + 1)) : hermanos.Skip(i + 1).Concat(hermanos.Take(i).Reverse());
            // A formatted label is read by its plain words: its underlined words are a link of their own.
            string Texto(Label l) => l.FormattedText == null ? l.Text : string.Concat(l.FormattedText.Spans.Where(s => s.TextDecorations == TextDecorations.None).Select(s => s.Text)).Trim();
            var label = cerca.OfType<Label>().FirstOrDefault(l => l.IsVisible && !string.IsNullOrWhiteSpace(Texto(l)));
            return label == null ? null : Texto(label);
        }

        /// <summary>Icon-font glyphs (private use area) read as "icon:f0ac", so the person can name them.</summary>
        static string Glifos(string s) =>
            s == null ? null : string.Concat(s.Select(c => c >= '\uE000' && c <= '\uF8FF' ? $"icon:{(int)c:x}" : c.ToString()));

        /// <summary>Finds what the person names: first by x:Name or field name, then by its exact
        /// visible text, then by visible text that starts with or contains the words; among several,
        /// the kinds in <paramref name="preferidos"/> win (or the N-th, for "NAME#N").</summary>
        public Elemento Buscar(string nombre, params string[] preferidos)
        {
            // "NAME#N": the N-th (from 1) of the elements so named, e.g. the delete icon of the second row.
            var orden = System.Text.RegularExpressions.Regex.Match(nombre, @"^(.+)#(\d+)$");
            if (orden.Success)
                nombre = orden.Groups[1].Value;
            var candidatos = Elementos.Where(e => preferidos.Length == 0 || preferidos.Contains(e.Tipo)).ToList();
            if (candidatos.Count == 0)
                candidatos = Elementos;
            Func<Elemento, bool>[] reglas =
            {
                e => Igual(e.Nombre, nombre),
                e => Igual(e.Texto, nombre),
                e => e.Texto != null && e.Texto.Trim().StartsWith(nombre.Trim(), StringComparison.CurrentCultureIgnoreCase),
                e => e.Texto != null && e.Texto.IndexOf(nombre.Trim(), StringComparison.CurrentCultureIgnoreCase) >= 0,
            };
            foreach (var regla in reglas)
            {
                var hallados = candidatos.Where(regla).ToList();
                if (orden.Success)
                    hallados = hallados.Skip(int.Parse(orden.Groups[2].Value) - 1).Take(1).ToList();
                if (hallados.Count > 0)
                    return hallados.FirstOrDefault(e => e.Tocable) ?? hallados[0];
            }
            return null;
        }

        static bool Igual(string a, string b) =>
            a != null && string.Equals(a.Trim(), b.Trim(), StringComparison.CurrentCultureIgnoreCase);
    }
}

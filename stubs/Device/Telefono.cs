// Stands in for the phone: it starts the app's launcher activity as Android does, runs the one UI
// thread, and turns the person's commands (touch, keyboard, camera, push, back key) into what the
// Android platform would send to Xamarin.Forms. The device program and the tests both drive it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Pegasus.Griffin;
using Plugin.PushNotification;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Platform.Android;
using ZXing.Net.Mobile.Forms;

namespace Movil
{
    /// <summary>What the phone is given: the back end's address, the app's data folder, the GPS fix
    /// and the screen.</summary>
    public sealed class AjustesTelefono
    {
        public string ApiUrl { get; set; } = "http://127.0.0.1:5080/";
        public string CarpetaDatos { get; set; }
        /// <summary>"lat,lon", or null for no GPS fix.</summary>
        public string Posicion { get; set; }
        public int AnchoPx { get; set; } = 1080;
        public int AltoPx { get; set; } = 1794;
        public float Densidad { get; set; } = 2.625f;
        /// <summary>How long a command may keep the app busy before the screen is shown anyway.</summary>
        public TimeSpan Espera { get; set; } = TimeSpan.FromSeconds(30);

        /// <summary>PEGASUS_API_URL (default http://127.0.0.1:5080/), PEGASUS_DATA (default a folder
        /// in the user's local data) and PEGASUS_POSITION.</summary>
        public static AjustesTelefono DelEntorno() => new AjustesTelefono
        {
            ApiUrl = Environment.GetEnvironmentVariable("PEGASUS_API_URL") ?? "http://127.0.0.1:5080/",
            CarpetaDatos = Environment.GetEnvironmentVariable("PEGASUS_DATA"),
            Posicion = Environment.GetEnvironmentVariable("PEGASUS_POSITION"),
        };
    }

    /// <summary>The phone. Xamarin.Forms, the popup stack and the app's ModGlobal are global, so only
    /// one phone may be on in a process at a time (tests that use it run one after another).</summary>
    public sealed class Telefono : IDisposable
    {
        static Telefono encendido;

        readonly AjustesTelefono ajustes;
        readonly List<string> avisos = new List<string>();
        readonly Instrumentation instrumentacion = new Instrumentation();

        public Looper Looper { get; private set; }
        public FormsAppCompatActivity Actividad { get; private set; }
        public Platform Plataforma => Actividad.Platform;

        /// <summary>Exceptions the app let through on the UI thread (Android would close the app).</summary>
        public List<Exception> Fallos { get; } = new List<Exception>();

        /// <summary>The app was closed by the back key.</summary>
        public bool Cerrada => Actividad.IsFinishing;

        Telefono(AjustesTelefono ajustes)
        {
            this.ajustes = ajustes;
        }

        /// <summary>Switches the phone on and opens the app: the launcher activity's OnCreate (Forms.Init,
        /// LoadApplication) runs on the UI thread, then OnStart; returns once the app is quiet.</summary>
        public static Telefono Encender(AjustesTelefono ajustes = null)
        {
            if (encendido != null)
                throw new InvalidOperationException("Another phone is on: switch it off (Apagar) first.");
            ajustes = ajustes ?? AjustesTelefono.DelEntorno();
            ajustes.CarpetaDatos = ajustes.CarpetaDatos ?? System.IO.Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Pegasus.Griffin");
            var telefono = new Telefono(ajustes);
            encendido = telefono;
            try
            {
                telefono.Arrancar();
            }
            catch
            {
                telefono.Apagar();
                throw;
            }
            return telefono;
        }

        void Arrancar()
        {
            Looper = Looper.PrepareMainLooper();
            Looper.UnhandledException += Fallo;

            // The countries' server address, before anything of the app runs.
            var url = ajustes.ApiUrl.EndsWith("/") ? ajustes.ApiUrl : ajustes.ApiUrl + "/";
            foreach (var pais in ModGlobal.PaisesDisponibles)
                pais.ConnectionString = url;

            // The phone's services the app's packages reach.
            Xamarin.Essentials.Permissions.Status.Clear();
            Xamarin.Essentials.Launcher.Opened += EnlaceAbierto;
            Plugin.Geolocator.CrossGeolocator.Current.Position = LeerPosicion(ajustes.Posicion);

            var tipo = ActividadPrincipal();
            Looper.Invoke(() =>
            {
                Actividad = (FormsAppCompatActivity)Activator.CreateInstance(tipo);
                Actividad.FilesDir = ajustes.CarpetaDatos;
                Actividad.Resources.DisplayMetrics.WidthPixels = ajustes.AnchoPx;
                Actividad.Resources.DisplayMetrics.HeightPixels = ajustes.AltoPx;
                Actividad.Resources.DisplayMetrics.Density = ajustes.Densidad;
                instrumentacion.CallActivityOnCreate(Actividad, null);
                Plataforma.OverlayPages = () => PopupNavigation.Instance.PopupStack;
                instrumentacion.CallActivityOnStart(Actividad);
            });
            EsperarQuieto();
        }

        /// <summary>The activity marked MainLauncher in the app's Android head.</summary>
        static Type ActividadPrincipal()
        {
            var droid = Assembly.Load("Pegasus.Griffin.Droid");
            return droid.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
        }

        static Plugin.Geolocator.Abstractions.Position LeerPosicion(string texto)
        {
            if (string.IsNullOrWhiteSpace(texto))
                return null;
            var partes = texto.Split(',');
            return new Plugin.Geolocator.Abstractions.Position(
                double.Parse(partes[0], CultureInfo.InvariantCulture), double.Parse(partes[1], CultureInfo.InvariantCulture));
        }

        /// <summary>An exception the app let through: kept, and told with the next screen.</summary>
        void Fallo(Exception e)
        {
            var donde = e.StackTrace?.Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.StartsWith("at Pegasus."));
            lock (avisos)
            {
                Fallos.Add(e);
                avisos.Add("app error: " + e.GetType().Name + ": " + e.Message + (donde == null ? "" : " (" + donde + ")"));
            }
        }

        void EnlaceAbierto(Uri uri)
        {
            lock (avisos)
                avisos.Add("opened link: " + uri);
        }

        /// <summary>Runs the function on the UI thread.</summary>
        public T EnUI<T>(Func<T> funcion) => Looper.Invoke(funcion);

        public void EnUI(Action accion) => Looper.Invoke(accion);

        /// <summary>Waits until the app has finished what it was doing (queued work, async handlers,
        /// server calls), or shows a dialog, or the time runs out (then false).</summary>
        public bool EsperarQuieto(TimeSpan? tiempo = null) =>
            Looper.WaitIdle(tiempo ?? ajustes.Espera, () => Plataforma != null && Plataforma.Dialogs.Count > 0);

        /// <summary>Waits until the condition (checked on the UI thread) holds; false when the time runs out.</summary>
        public bool EsperarA(Func<bool> condicion, TimeSpan? tiempo = null)
        {
            var limite = DateTime.UtcNow + (tiempo ?? ajustes.Espera);
            while (!EnUI(condicion))
            {
                if (DateTime.UtcNow > limite)
                    return false;
                System.Threading.Thread.Sleep(50);
            }
            return true;
        }

        /// <summary>The page on top: popup, else the navigation page's current page.</summary>
        public Page PaginaArriba => EnUI(() => Pantalla.PaginaArriba(Plataforma));

        /// <summary>A picture of the screen, taken on the UI thread.</summary>
        public Pantalla Ver() => EnUI(() => Pantalla.Tomar(Plataforma));

        /// <summary>The screen as text, with what happened since the last time (links opened, app errors).</summary>
        public string Mostrar()
        {
            var texto = EnUI(() =>
            {
                var pantalla = Pantalla.Tomar(Plataforma).ToString();
                var brillo = Actividad.Window.Attributes.ScreenBrightness;
                if (brillo >= 0)
                    pantalla += $"(screen brightness {brillo * 100:0}%)\n";
                return pantalla;
            });
            lock (avisos)
            {
                foreach (var aviso in avisos)
                    texto += "* " + aviso + "\n";
                avisos.Clear();
            }
            if (Cerrada)
                texto += "* the app has closed\n";
            return texto;
        }

        /// <summary>Runs one command as the person gives it and waits for the app to be quiet.
        /// Returns null when done, else why it could not be done. Commands:
        /// tap NAME | type NAME TEXT | pick NAME ITEM | row [LIST] N | scroll [LIST] | back |
        /// answer TEXT | scan TEXT | push key=value ... | show | quit.</summary>
        public string Ejecutar(string orden)
        {
            orden = orden?.Trim() ?? "";
            if (orden.Length == 0)
                return null;
            var espacio = orden.IndexOf(' ');
            var verbo = (espacio < 0 ? orden : orden.Substring(0, espacio)).ToLowerInvariant();
            var resto = espacio < 0 ? "" : orden.Substring(espacio + 1).Trim();
            string error;
            try
            {
                switch (verbo)
                {
                    case "tap": error = EnUI(() => Tocar(resto)); break;
                    case "type": error = Separar(resto, out var nombre, out var escrito) ?? EnUI(() => Escribir(nombre, escrito)); break;
                    case "pick": error = Separar(resto, out var lista, out var opcion) ?? EnUI(() => Elegir(lista, opcion)); break;
                    case "row": error = EnUI(() => Fila(resto)); break;
                    case "scroll": error = EnUI(() => Desplazar(resto)); break;
                    case "back": error = EnUI(Atras); break;
                    case "answer": error = EnUI(() => Responder(resto)); break;
                    case "scan": error = Escanear(resto); break;
                    case "push": error = Empujar(resto); break;
                    case "show": return null;
                    case "quit": Apagar(); return null;
                    default: return $"unknown command '{verbo}' (tap, type, pick, row, scroll, back, answer, scan, push, show, quit)";
                }
            }
            catch (Exception e)
            {
                // The app threw in the handler of the touch or key: the phone tells it and goes on.
                Fallo(e is AggregateException a && a.InnerExceptions.Count == 1 ? a.InnerException : e);
                error = null;
            }
            if (error == null && !EsperarQuieto())
                lock (avisos)
                    avisos.Add($"the app is still working after {ajustes.Espera.TotalSeconds:0} s");
            return error;
        }

        /// <summary>Splits "NAME REST": NAME is one word or "quoted words".</summary>
        static string Separar(string texto, out string nombre, out string resto)
        {
            texto = texto.Trim();
            int fin;
            if (texto.StartsWith("\""))
            {
                fin = texto.IndexOf('"', 1);
                if (fin < 0) { nombre = resto = null; return "missing closing quote"; }
                nombre = texto.Substring(1, fin - 1);
                fin++;
            }
            else
            {
                fin = texto.IndexOf(' ');
                if (fin < 0) fin = texto.Length;
                nombre = texto.Substring(0, fin);
            }
            resto = texto.Substring(fin).Trim();
            return nombre.Length == 0 ? "a name is missing" : null;
        }

        string Tocar(string nombre)
        {
            nombre = nombre.Trim('"');
            var pantalla = Pantalla.Tomar(Plataforma);
            if (pantalla.Pagina is PopupPage popup && (nombre.Equals("outside", StringComparison.OrdinalIgnoreCase)))
            {
                popup.SendBackgroundClick();
                return null;
            }
            // "link:TEXT" (or check:, button:, switch:) names only that kind, where a check box reads as the link beside it.
            var tipo = System.Text.RegularExpressions.Regex.Match(nombre, "^(link|check|button|switch):(.+)$");
            var elemento = tipo.Success ? pantalla.Buscar(tipo.Groups[2].Value, tipo.Groups[1].Value) : pantalla.Buscar(nombre);
            if (elemento == null)
                return $"nothing called '{nombre}' on the screen";
            if (elemento.Objeto is VisualElement apagado && !apagado.IsEnabled)
                return $"'{nombre}' is disabled";
            switch (elemento.Objeto)
            {
                case Button boton:
                    ((IButtonController)boton).SendClicked();
                    return null;
                case Switch interruptor:
                    interruptor.IsToggled = !interruptor.IsToggled;
                    return null;
                case CheckBox casilla:
                    casilla.IsChecked = !casilla.IsChecked;
                    return null;
                case Pin pin:
                    pin.SendMarkerClick();
                    return null;
                case Entry _:
                    return $"'{nombre}' is a text box: use type";
                case Picker _:
                    return $"'{nombre}' is a picker: use pick";
            }
            if (elemento.Tipo == "row")
                return TocarFila(elemento);
            // A tap goes to the nearest tap recognizer: the element's own, a span's, or a container's.
            if (elemento.Objeto is Label label && label.FormattedText != null)
            {
                var span = label.FormattedText.Spans.FirstOrDefault(s => s.GestureRecognizers.OfType<TapGestureRecognizer>().Any());
                if (span != null)
                {
                    span.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(label);
                    return null;
                }
            }
            for (var e = elemento.Objeto as Element; e != null && !(e is Page); e = e.Parent)
            {
                if (e is View vista && vista.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tap)
                {
                    tap.SendTapped(vista);
                    return null;
                }
                if (e == elemento.Lista)
                    break;
            }
            if (elemento.Lista != null)
            {
                var fila = pantalla.Elementos.First(f => f.Tipo == "row" && f.Lista == elemento.Lista && f.Fila == elemento.Fila);
                return TocarFila(fila);
            }
            return $"'{nombre}' does not react to a tap";
        }

        /// <summary>What the platform does when a row is tapped: the ListView is told the row was
        /// tapped (ItemTapped, SelectedItem).</summary>
        static string TocarFila(Elemento fila)
        {
            fila.Lista.NotifyRowTapped(fila.Fila - 1, fila.Celda);
            return null;
        }

        string Escribir(string nombre, string texto)
        {
            var elemento = Pantalla.Tomar(Plataforma).Buscar(nombre, "entry", "date", "time");
            if (elemento == null)
                return $"no text box called '{nombre}'";
            if (elemento.Objeto is VisualElement apagado && !apagado.IsEnabled)
                return $"'{nombre}' is disabled";
            var vista = (VisualElement)elemento.Objeto;
            switch (vista)
            {
                case DatePicker fecha:
                    if (!DateTime.TryParse(texto, CultureInfo.InvariantCulture, DateTimeStyles.None, out var dia)
                        && !DateTime.TryParse(texto, CultureInfo.CurrentCulture, DateTimeStyles.None, out dia))
                        return $"'{texto}' is not a date (e.g. 2025-03-31)";
                    // As Android: the picker gets the focus while its dialog is open and loses it when the dialog closes.
                    vista.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
                    fecha.Date = dia.Date;
                    vista.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
                    return null;
                case TimePicker hora:
                    if (!TimeSpan.TryParse(texto, CultureInfo.InvariantCulture, out var momento))
                        return $"'{texto}' is not a time (e.g. 18:30)";
                    vista.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
                    hora.Time = momento;
                    vista.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
                    return null;
                case Entry entry:
                    // As a keyboard: the box gets the focus, the text is typed, Done is pressed, the focus leaves.
                    vista.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
                    entry.Text = texto;
                    entry.SendCompleted();
                    vista.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
                    return null;
            }
            return $"'{nombre}' is not a text box";
        }

        string Elegir(string nombre, string opcion)
        {
            var elemento = Pantalla.Tomar(Plataforma).Buscar(nombre, "picker", "date", "time");
            if (elemento == null)
                return $"no picker called '{nombre}'";
            if (elemento.Objeto is DatePicker || elemento.Objeto is TimePicker)
                return Escribir(nombre, opcion);
            if (!(elemento.Objeto is Picker picker))
                return $"'{nombre}' is not a picker";
            if (!picker.IsEnabled)
                return $"'{nombre}' is disabled";
            var items = picker.Items.ToList();
            var indice = items.FindIndex(i => string.Equals(i?.Trim(), opcion, StringComparison.CurrentCultureIgnoreCase));
            if (indice < 0 && int.TryParse(opcion, out var n) && n >= 1 && n <= items.Count)
                indice = n - 1;
            if (indice < 0)
                indice = items.FindIndex(i => i != null && i.IndexOf(opcion, StringComparison.CurrentCultureIgnoreCase) >= 0);
            if (indice < 0)
                return $"'{opcion}' is not one of: {string.Join(" | ", items)}";
            picker.SelectedIndex = indice;
            return null;
        }

        /// <summary>"row [LIST] N": taps row N (from 1) of the named list, or of the only list.</summary>
        string Fila(string resto)
        {
            var partes = resto.Trim();
            var ultimo = partes.LastIndexOf(' ');
            var numero = ultimo < 0 ? partes : partes.Substring(ultimo + 1);
            var lista = ultimo < 0 ? null : partes.Substring(0, ultimo).Trim().Trim('"');
            if (!int.TryParse(numero, out var n))
                return "use: row [LIST] N";
            var pantalla = Pantalla.Tomar(Plataforma);
            var vista = BuscarLista(pantalla, lista, out var error);
            if (vista == null)
                return error;
            var fila = pantalla.Elementos.FirstOrDefault(e => e.Tipo == "row" && e.Lista == vista && e.Fila == n);
            return fila == null ? $"the list has no row {n}" : TocarFila(fila);
        }

        /// <summary>"scroll [LIST]": the person scrolls the list to its end, so every row appears
        /// (an infinite list then loads more).</summary>
        string Desplazar(string lista)
        {
            var pantalla = Pantalla.Tomar(Plataforma);
            var vista = BuscarLista(pantalla, string.IsNullOrWhiteSpace(lista) ? null : lista.Trim().Trim('"'), out var error);
            if (vista == null && string.IsNullOrWhiteSpace(lista) && Desplazable(pantalla.Pagina) is ScrollView sv)
            {
                // No list: the page's scroll view (rows built by hand) goes to its end, which raises Scrolled.
                ((IScrollViewController)sv).SetScrolledPosition(0, Math.Max(0, sv.ContentSize.Height - sv.Height));
                return null;
            }
            if (vista == null)
                return error;
            foreach (var fila in pantalla.Elementos.Where(e => e.Tipo == "row" && e.Lista == vista))
                vista.SendCellAppearing(fila.Celda);
            return null;
        }

        static ScrollView Desplazable(Element e) => e as ScrollView
            ?? ((IElementController)e)?.LogicalChildren.Select(Desplazable).FirstOrDefault(v => v != null);

        static ListView BuscarLista(Pantalla pantalla, string nombre, out string error)
        {
            var listas = pantalla.Elementos.Where(e => e.Tipo == "list").ToList();
            error = null;
            if (nombre == null)
            {
                if (listas.Count == 1)
                    return (ListView)listas[0].Objeto;
                error = listas.Count == 0 ? "there is no list on the screen" : "name the list: " + string.Join(", ", listas.Select(l => l.Nombre ?? "?"));
                return null;
            }
            var lista = pantalla.Buscar(nombre, "list");
            if (lista == null || lista.Tipo != "list")
            {
                error = $"no list called '{nombre}'";
                return null;
            }
            return (ListView)lista.Objeto;
        }

        /// <summary>The hardware back key: the top popup first (it closes unless it keeps the key),
        /// else the activity (the navigation page pops; with nothing to pop the app closes).</summary>
        string Atras()
        {
            var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
            if (popup != null)
            {
                if (!popup.SendBackButtonPressed())
                    PopupNavigation.Instance.PopAsync();
                return null;
            }
            Actividad.OnBackPressed();
            return null;
        }

        string Responder(string respuesta)
        {
            var dialogo = Plataforma.Dialogs.LastOrDefault();
            if (dialogo == null)
                return "no dialog is open";
            return Plataforma.Answer(dialogo, respuesta) ? null : "answer with one of the buttons: " + Pantalla.DescribirDialogo(dialogo);
        }

        /// <summary>The camera reads a code: the scanner view on screen gets it, from the camera's
        /// thread as on the phone.</summary>
        string Escanear(string codigo)
        {
            var camara = EnUI(() => Pantalla.Tomar(Plataforma).Elementos.Select(e => e.Objeto).OfType<ZXingScannerView>().FirstOrDefault());
            if (camara == null)
                return "no camera view is open";
            Task.Run(() => camara.RaiseScanResult(codigo)).Wait();
            return null;
        }

        /// <summary>"push token=T" gives the phone a new push token; any other key=value list
        /// (e.g. title="Aviso" body="Texto") arrives as a notification, from the push service's thread.</summary>
        string Empujar(string resto)
        {
            var datos = new Dictionary<string, object>();
            foreach (var par in Palabras(resto))
            {
                var igual = par.IndexOf('=');
                if (igual <= 0)
                    return $"'{par}' is not key=value";
                datos[par.Substring(0, igual)] = par.Substring(igual + 1);
            }
            if (datos.Count == 0)
                return "use: push key=value ...";
            if (datos.Count == 1 && datos.ContainsKey("token"))
                Task.Run(() => CrossPushNotification.Current.RaiseTokenRefresh((string)datos["token"])).Wait();
            else
                Task.Run(() => CrossPushNotification.Current.RaiseNotificationReceived(datos)).Wait();
            return null;
        }

        /// <summary>Words split at spaces; double quotes keep spaces (key="two words").</summary>
        static IEnumerable<string> Palabras(string texto)
        {
            var actual = new System.Text.StringBuilder();
            bool comillas = false;
            foreach (var c in texto)
            {
                if (c == '"') { comillas = !comillas; continue; }
                if (c == ' ' && !comillas)
                {
                    if (actual.Length > 0) { yield return actual.ToString(); actual.Clear(); }
                    continue;
                }
                actual.Append(c);
            }
            if (actual.Length > 0)
                yield return actual.ToString();
        }

        /// <summary>Closes the app (OnStop, OnDestroy), clears what the phone's services keep and
        /// stops the UI thread.</summary>
        public void Apagar()
        {
            if (encendido == this && Looper == null)
                encendido = null;
            if (Looper == null)
                return;
            try
            {
                EnUI(() =>
                {
                    if (Actividad == null)
                        return;
                    if (PopupNavigation.Instance.PopupStack.Count > 0)
                        PopupNavigation.Instance.PopAllAsync();
                    instrumentacion.CallActivityOnStop(Actividad);
                    instrumentacion.CallActivityOnDestroy(Actividad);
                });
                EsperarQuieto(TimeSpan.FromSeconds(5));
            }
            finally
            {
                Xamarin.Essentials.Launcher.Opened -= EnlaceAbierto;
                CrossPushNotification.Current.Apagar();
                Looper.Quit();
                Looper = null;
                encendido = null;
            }
        }

        public void Dispose() => Apagar();
    }
}

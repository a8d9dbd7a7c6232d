// Stands in for Xamarin.Forms' Android platform (Xamarin.Forms.Platform.Android.dll): Forms.Init gives
// Xamarin.Forms its platform services (runtime "Android", the main looper as UI thread, timers, named
// font sizes, the loaded assemblies), the system resources, the app's renderers and the store of
// Application.Properties.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    /// <summary>Registers a renderer for a type of element; Forms.Init registers those of the app.</summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }

    public static class Forms
    {
        /// <summary>The file that holds Application.Properties, in the activity's FilesDir.</summary>
        internal static string PropertiesFile { get; private set; }

        public static void Init(Activity activity, Bundle bundle)
        {
            Directory.CreateDirectory(activity.FilesDir);
            PropertiesFile = Path.Combine(activity.FilesDir, "PropertyStore.forms");

            Device.PlatformServices = new AndroidPlatformServices(activity, Looper.MainLooper);
            // Every device counts as a phone in this stub; Xamarin.Forms on Android reports Tablet
            // for wide screens.
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, ResourcesProvider>();
            DependencyService.Register<IDeserializer, Deserializer>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            // The app's [assembly: Dependency] services, registered by name so they are found even when the
            // dependency service was first used before this Init (it scans the assemblies only once).
            var registrar = typeof(DependencyService).GetMethods().Single(m => m.Name == nameof(DependencyService.Register) && m.GetGenericArguments().Length == 2);
            foreach (var d in activity.GetType().Assembly.GetCustomAttributesData().Where(d => d.AttributeType == typeof(DependencyAttribute)))
                foreach (var servicio in ((Type)d.ConstructorArguments[0].Value).GetInterfaces())
                    registrar.MakeGenericMethod(servicio, (Type)d.ConstructorArguments[0].Value).Invoke(null, null);
        }

        sealed class AndroidPlatformServices : IPlatformServices
        {
            readonly Activity activity;
            readonly Looper looper;
            readonly HashSet<Timer> timers = new HashSet<Timer>();   // a Timer nobody holds may be collected

            public AndroidPlatformServices(Activity activity, Looper looper)
            {
                this.activity = activity;
                this.looper = looper;
            }

            public string RuntimePlatform => Device.Android;

            public bool IsInvokeRequired => !looper.IsCurrentThread;

            /// <summary>
            /// This is always Light here, whereas the Android platform follows the device's night
            /// mode.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action) => looper.Post(action);

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => looper.Post(() =>
                {
                    if (callback())
                    {
                        timer.Change(interval, Timeout.InfiniteTimeSpan);
                        return;
                    }
                    lock (timers)
                        timers.Remove(timer);
                    timer.Dispose();
                }), null, Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
                lock (timers)
                    timers.Add(timer);
                timer.Change(interval, Timeout.InfiniteTimeSpan);
            }

            /// <summary>Every loaded assembly, with Xamarin.Forms.Xaml, the activity's assembly and
            /// the assemblies it references (the app) loaded first.</summary>
            public Assembly[] GetAssemblies()
            {
                var propias = new List<Assembly> { typeof(Xamarin.Forms.Xaml.Extensions).Assembly, activity.GetType().Assembly };
                foreach (var nombre in activity.GetType().Assembly.GetReferencedAssemblies())
                {
                    try { propias.Add(Assembly.Load(nombre)); }
                    catch (IOException) { }
                }
                return propias.Concat(AppDomain.CurrentDomain.GetAssemblies()).Distinct().ToArray();
            }

            /// <summary>Android's sizes in scaled pixels.</summary>
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return 14;
                    case NamedSize.Medium: return 17;
                    case NamedSize.Large: return 22;
                    case NamedSize.Body: return 16;
                    case NamedSize.Caption: return 12;
                    case NamedSize.Header: return 96;
                    case NamedSize.Subtitle: return 16;
                    case NamedSize.Title: return 24;
                    default: return 14;
                }
            }

            /// <summary>
            /// This throws in this stub, so any animation fails; the Android platform returns a
            /// ticker that drives animations.
            /// </summary>
            public Ticker CreateTicker() =>
                throw new NotSupportedException("The app runs no animations.");

            public Color GetNamedColor(string name) => Color.Default;

            /// <summary>Nothing is drawn, so a native view takes no room.</summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input)
            {
                using (var md5 = MD5.Create())
                    return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
            }

            /// <summary>
            /// This throws here; the Android platform downloads the stream, as image sources with a
            /// URI need.
            /// </summary>
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
                throw new NotSupportedException("Nothing here loads images from the web.");

            /// <summary>
            /// This throws here; the Android platform returns the app's isolated storage.
            /// </summary>
            public IIsolatedStorageFile GetUserStoreForApplication() =>
                throw new NotSupportedException("The app keeps no isolated storage.");

            /// <summary>
            /// This throws here; the Android platform opens the link with a view intent.
            /// </summary>
            public void OpenUriAction(Uri uri) =>
                throw new NotSupportedException("Device.OpenUri is not used; links open through Xamarin.Essentials.Launcher.");

            public void QuitApplication() => activity.Finish();
        }

        sealed class ResourcesProvider : ISystemResourcesProvider
        {
            /// <summary>
            /// An empty dictionary here, so Device.Styles keys such as TitleStyle find nothing; the
            /// Android platform fills them from the system text styles.
            /// </summary>
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        /// <summary>Keeps Application.Properties in PropertyStore.forms, as the Android platform does.</summary>
        sealed class Deserializer : IDeserializer
        {
            static readonly object cerrojo = new object();

            public Task<IDictionary<string, object>> DeserializePropertiesAsync()
            {
                lock (cerrojo)
                {
                    IDictionary<string, object> valores = new Dictionary<string, object>();
                    if (File.Exists(PropertiesFile))
                    {
                        using (var lector = File.OpenRead(PropertiesFile))
                            valores = (IDictionary<string, object>)Serializador().ReadObject(lector);
                    }
                    return Task.FromResult(valores);
                }
            }

            public Task SerializePropertiesAsync(IDictionary<string, object> properties)
            {
                lock (cerrojo)
                {
                    var copia = new Dictionary<string, object>(properties);
                    var temporal = PropertiesFile + ".tmp";
                    using (var escritor = File.Create(temporal))
                        Serializador().WriteObject(escritor, copia);
                    File.Move(temporal, PropertiesFile, true);
                }
                return Task.CompletedTask;
            }

            static DataContractSerializer Serializador() => new DataContractSerializer(typeof(Dictionary<string, object>));
        }
    }
}

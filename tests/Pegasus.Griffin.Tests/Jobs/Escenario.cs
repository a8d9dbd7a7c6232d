using Movil;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using Xunit;

// Xamarin.Forms, the popup stack and ModGlobal are global: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Pegasus.Griffin.Tests.Jobs
{
    /// <summary>
    /// What a job test needs: the back-end stand-in on a free loopback port (one for the whole run), a phone
    /// with an empty data folder that starts the app as the device does, and direct calls to the server to
    /// prepare a client and to check what it holds.
    /// </summary>
    public static class Escenario
    {
        static readonly Lazy<string> servidor = new Lazy<string>(ArrancarServidor);
        static readonly HttpClient http = new HttpClient();

        public static string Url => servidor.Value;

        static string ArrancarServidor()
        {
            var carpeta = AppContext.BaseDirectory;
            var raiz = carpeta;
            while (!File.Exists(Path.Combine(raiz, "PegasusGriffin.sln")))
                raiz = Path.GetDirectoryName(raiz.TrimEnd(Path.DirectorySeparatorChar));
            var configuracion = carpeta.Contains($"{Path.DirectorySeparatorChar}Release{Path.DirectorySeparatorChar}") ? "Release" : "Debug";
            var dll = Path.Combine(raiz, "stubs", "GriffinApi", "bin", configuracion, "net10.0", "GriffinApi.dll");

            var escucha = new TcpListener(IPAddress.Loopback, 0);
            escucha.Start();
            var puerto = ((IPEndPoint)escucha.LocalEndpoint).Port;
            escucha.Stop();
            var url = $"http://127.0.0.1:{puerto}/";

            var proceso = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --urls {url}")
            {
                WorkingDirectory = Path.GetDirectoryName(dll),
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            });
            proceso.OutputDataReceived += (s, e) => { if (e.Data != null) lock (Correo) Correo.AppendLine(e.Data); };
            proceso.ErrorDataReceived += (s, e) => { };
            proceso.BeginOutputReadLine();
            proceso.BeginErrorReadLine();
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { proceso.Kill(true); } catch { } };

            for (var i = 0; i < 200; i++)
            {
                try
                {
                    if (http.GetAsync(url + "ClientV2/Version").Result.IsSuccessStatusCode)
                        return url;
                }
                catch (AggregateException) { }
                System.Threading.Thread.Sleep(100);
            }
            throw new InvalidOperationException("The back-end stand-in did not start: " + dll);
        }

        /// <summary>What the server printed: its "e-mails" (temporary passwords, invoices).</summary>
        public static StringBuilder Correo { get; } = new StringBuilder();

        /// <summary>The phone with the app on a fresh data folder (or the one given, to restart).</summary>
        public static Telefono Encender(string carpetaDatos = null, string posicion = null)
        {
            // A phone starts a new process: no session of the test before is left in memory.
            ModGlobal.Token = null;
            ModGlobal.ClientId = -1;
            return Telefono.Encender(new AjustesTelefono
            {
                ApiUrl = Url,
                CarpetaDatos = carpetaDatos ?? Directory.CreateTempSubdirectory("pegasus").FullName,
                Posicion = posicion,
            });
        }

        /// <summary>The phone loses (false) or gets back (true) its connection: the app's server address points at a
        /// closed loopback port. The next phone started gets the server again.</summary>
        public static void Red(bool conectada) => ModGlobal.PaisActual.ConnectionString = conectada ? Url : "http://127.0.0.1:9/";

        /// <summary>Runs device commands one after another; a command that can't be done fails the test.</summary>
        public static void Hacer(this Telefono telefono, params string[] ordenes)
        {
            foreach (var orden in ordenes)
            {
                var error = telefono.Ejecutar(orden);
                Assert.True(error == null, $"{orden}: {error}\n{telefono.Mostrar()}");
            }
        }

        /// <summary>An e-mail no other test uses.</summary>
        public static string NuevoEmail() => $"c{Guid.NewGuid():N}@example.com";

        public const string Contrasena = "Secreta123!";

        /// <summary>Registers a client in Madrid straight on the server (setup for jobs that start logged in).</summary>
        public static string RegistrarCliente(string email = null)
        {
            email = email ?? NuevoEmail();
            var r = Llamar("POST", "ClientV2", new
            {
                Name = "Ana", Surname = "Ruiz", DocumentIdentifier = "12345678Z", BirthDate = "1990-05-01T00:00:00",
                Telephone = "600000000", Login = email, Password = Contrasena, Platform = "AND", CultureId = "es-ES",
                PostalCode = "28001", CityId = 28079, ProvinceId = 28, CountryId = 724, Mailing = false,
            });
            Assert.True((bool)r["Success"], r.ToString());
            return email;
        }

        /// <summary>Logs in on the server and gives the token, for setup calls and checks.</summary>
        public static string Token(string email, string contrasena = Contrasena)
        {
            var r = Llamar("POST", "LoginV2/Authenticate", new { Login = email, Password = contrasena, Platform = "AND" });
            Assert.True((bool)r["Success"], r.ToString());
            return (string)r["Data"]["CurrentToken"];
        }

        /// <summary>One call to the back end; answers its envelope.</summary>
        public static JObject Llamar(string metodo, string ruta, object cuerpo = null, string token = null)
        {
            var peticion = new HttpRequestMessage(new HttpMethod(metodo), Url + ruta);
            if (cuerpo != null)
                peticion.Content = new StringContent(JsonConvert.SerializeObject(cuerpo), Encoding.UTF8, "application/json");
            if (token != null)
                peticion.Headers.Add("Authorization", "Bearer " + token);
            var respuesta = http.SendAsync(peticion).Result;
            return JObject.Parse(respuesta.Content.ReadAsStringAsync().Result);
        }

        /// <summary>The person fills in the hosted card page (a plain HTML form) as from a browser.</summary>
        public static void EnviarFormularioTarjeta(string token, int idCliente, string numero = "4111111111111111", string ruta = "ClientV2/CreateCardHpp", long? idTarjeta = null)
        {
            var url = $"{Url}{ruta}?tokenId={token}&clientId={idCliente}" + (idTarjeta == null ? "" : $"&cardId={idTarjeta}");
            var formulario = new FormUrlEncodedContent(new[]
            {
                new System.Collections.Generic.KeyValuePair<string, string>("CardNumber", numero),
                new System.Collections.Generic.KeyValuePair<string, string>("ExpDate", "12/" + (DateTime.Today.Year % 100 + 3)),
                new System.Collections.Generic.KeyValuePair<string, string>("Cvv", "123"),
                new System.Collections.Generic.KeyValuePair<string, string>("Name", "Ana Ruiz"),
            });
            Assert.True(http.PostAsync(url, formulario).Result.IsSuccessStatusCode);
        }

        /// <summary>From the first start: Spain, then log in through Identificacion.</summary>
        public static void EntrarComo(this Telefono telefono, string email, string contrasena = Contrasena)
        {
            telefono.Hacer("tap España", "tap Acceder", $"type CorreoEntry {email}", $"type ContraEntry {contrasena}", "tap AccesoBtn");
        }

        /// <summary>The page on top is of this type.</summary>
        public static void EnPagina(this Telefono telefono, string pagina) =>
            Assert.True(telefono.EsperarA(() => telefono.PaginaArriba?.GetType().Name == pagina), $"expected {pagina}\n{telefono.Mostrar()}");
    }
}

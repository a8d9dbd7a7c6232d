/*
 * End-to-end tests of the charging screens and of the QR access codes. Each test creates a client
 * through Escenario's server calls, then drives the app on a Telefono with text commands such as
 * tap, answer, scan, type, scroll and back. It checks the screen text returned by Mostrar and also
 * the charges the server records. Cargas and Parar read and stop charges directly on the server,
 * and any charge a test creates is stopped before it ends.
 */
using Movil;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Pegasus.Griffin.Tests.Jobs
{
    /// <summary>Jobs: start a charge, the current charge, charge history, QR access codes.</summary>
    public class CargasQRTests
    {
        /// <summary>A client with a card and the given plates (the first one is then inside Plaza Mayor, whose chargers are
        /// PM-CHG-01 free, PM-CHG-02 busy, PM-CHG-03 off line), who has rated the app, read the welcome message and has billing data.</summary>
        static (string Email, string Token, long[] Matriculas) Cliente(int matriculas = 1)
        {
            var email = Escenario.RegistrarCliente();
            var token = Escenario.Token(email);
            // The card form needs the ClientId read from ClientV2. The first card's id is then
            // used for every plate.
            Escenario.EnviarFormularioTarjeta(token, (int)Escenario.Llamar("GET", "ClientV2", token: token)["Data"]["ClientId"]);
            var tarjeta = (long)Escenario.Llamar("GET", "ClientV2/Cards", token: token)["Data"][0]["ClientsCardId"];
            for (var i = 0; i < matriculas; i++)
                Assert.True((bool)Escenario.Llamar("POST", "PlatesV2", new { ClientsPlateNumber = "M" + Guid.NewGuid().ToString("N").Substring(0, 7), ClientsCardId = tarjeta }, token)["Success"]);
            Escenario.Llamar("PUT", "ClientV2/Billing", new { Name = "Ana Ruiz SL", DocumentIdentifier = "B12345678", Address = "Calle Mayor 1", PostalCode = "28001", CityId = 28079, ProvinceId = 28, CountryId = 724 }, token);
            Escenario.Llamar("PUT", "ClientV2/Rating", new { RatingChoice = "NUNCA", NextRating = DateTime.Now.AddDays(30) }, token);
            Escenario.Llamar("GET", "ClientV2/Message", token: token);
            // The plate ids come back in the order the server lists them, and the tests use the
            // first one.
            var ids = ((JArray)Escenario.Llamar("GET", "PlatesV2", token: token)["Data"]).Select(p => (long)p["ClientsPlateId"]).ToArray();
            return (email, token, ids);
        }

        /// <summary>
        /// Logs in, waits for the main menu and opens CARGADORES, where every charging test starts.
        /// </summary>
        static Telefono Entrar(string email)
        {
            var telefono = Escenario.Encender();
            telefono.EntrarComo(email);
            telefono.EnPagina("MenuPrincipal");
            telefono.Hacer("tap CARGADORES");
            return telefono;
        }

        /// <summary>
        /// With abiertas true only unfinished charges are listed. Up to 100 records are read from
        /// the first one.
        /// </summary>
        static JArray Cargas(string token, bool abiertas) =>
            (JArray)Escenario.Llamar("GET", $"Charges?OnlyUnfinished={abiertas}&CurrentReg=0&Registers=100", token: token)["Data"];

        /// <summary>
        /// A PUT on Charges with the charge's id ends that charge.
        /// </summary>
        static void Parar(string token, int idCarga) => Escenario.Llamar("PUT", "Charges", new { ChargeId = idCarga }, token);

        [Fact]
        public void NuevaCarga_MuestraLasCondiciones_RechazaElOcupado_YIniciaConElQRLeido()
        {
            var (email, token, _) = Cliente();
            using (var telefono = Entrar(email))
            {
                telefono.Hacer("tap NUEVA CARGA");
                telefono.EnPagina("NuevaCarga");
                Assert.Contains("0,36 € (IVA incluido) IVA 21%", telefono.Mostrar());
                telefono.Hacer("tap las condiciones");
                telefono.EnPagina("MostrarFicheroV2");
                Assert.Contains("CONDICIONES DE USO DE LOS CARGADORES", telefono.Mostrar());
                telefono.Hacer("back");

                // The scan button stays disabled until the conditions are accepted. After that,
                // choosing row 2 is refused with the not-available message.
                Assert.Contains("button ScanBtn [Escanear QR] (disabled)", telefono.Mostrar());
                telefono.Hacer("tap Acepto", "row 2");
                Assert.Contains("El cargador no está disponible", telefono.Mostrar());
                telefono.Hacer("answer Aceptar", "tap ScanBtn");
                telefono.EnPagina("LectorQR");
                // Scanning PM-CHG-01 and confirming starts the charge and opens CargaActual on
                // that charger.
                telefono.Hacer("scan PM-CHG-01", "answer Aceptar");
                telefono.EnPagina("CargaActual");
                Assert.Contains("label  \"Cargador: PM-CHG-01\"", telefono.Mostrar());
                telefono.Hacer("show");
                // The "show" command must leave no entries in Fallos during the whole flow.
                Assert.Empty(telefono.Fallos);
            }
            // The server holds exactly one open charge, on PM-CHG-01. It is stopped so the client
            // is not left charging.
            var carga = Cargas(token, true).Single();
            Assert.Equal("PM-CHG-01", (string)carga["DeviceName"]);
            Parar(token, (int)carga["ChargeId"]);
        }

        [Fact]
        public void CargaActual_MuestraLasCifrasDelServidor_YSeDetieneSoloTrasConfirmar()
        {
            var (email, token, matriculas) = Cliente();
            // The charge is created directly on DeviceId 1 with the first plate, so CARGA EN CURSO
            // has a charge to show.
            Assert.True((bool)Escenario.Llamar("POST", "Charges/Create", new { DeviceId = 1, ClientsPlateId = matriculas[0] }, token)["Success"]);
            using (var telefono = Entrar(email))
            {
                telefono.Hacer("tap CARGA EN CURSO");
                telefono.EnPagina("CargaActual");
                var pantalla = telefono.Mostrar();
                Assert.Contains("label  \"Aparcamiento: Plaza Mayor\"", pantalla);
                // The server's figures are shown with comma decimals and their units.
                Assert.Contains("label  \"Velocidad: 7,4 kW\"", pantalla);
                Assert.Contains("label  \"Capacidad: 22,00 kW\"", pantalla);

                // Answering No leaves the charge open. Answering Sí ends it, and the finished
                // charge then has an EndDate.
                telefono.Hacer("tap Detener", "answer No");
                Assert.Single(Cargas(token, true));
                telefono.Hacer("tap Detener", "answer Sí", "answer Aceptar");
                Assert.Empty(Cargas(token, true));
                Assert.NotNull(Cargas(token, false).Single()["EndDate"]);
                // The plate is still inside: a new charge can be started.
                telefono.EnPagina("NuevaCarga");
            }
        }

        [Fact]
        public void MisCargas_CargaMasAlDesplazar_YFiltraPorFechas()
        {
            var (email, token, matriculas) = Cliente();
            // Each charge is stopped before the next one is created, because Cargas(token,
            // true).Single() needs exactly one open charge.
            for (var i = 0; i < 21; i++)
            {
                Escenario.Llamar("POST", "Charges/Create", new { DeviceId = 1, ClientsPlateId = matriculas[0] }, token);
                Parar(token, (int)Cargas(token, true).Single()["ChargeId"]);
            }
            // Each row of the history shows one "Importe" label, so counting those labels counts
            // the rows.
            int Filas(string pantalla) => Regex.Matches(pantalla, "label  \"Importe\"").Count;

            using (var telefono = Entrar(email))
            {
                telefono.Hacer("tap MIS CARGAS");
                telefono.EnPagina("MisCargas");
                // The first load shows 20 of the 21 charges.
                Assert.Equal(20, Filas(telefono.Mostrar()));
                // The scroll made with the network cut comes before the filter change. The 21 rows
                // are expected only after the network is back, Hasta is set to today and the list
                // is scrolled to its end again.
                Escenario.Red(false);
                telefono.Hacer("scroll");
                Escenario.Red(true);
                telefono.Hacer($"type Hasta {DateTime.Today:yyyy-MM-dd}");
                // The person scrolls back up before scrolling to the end again.
                telefono.EnUI(() => ((Xamarin.Forms.IScrollViewController)telefono.PaginaArriba.FindByName("ListScroll")).SetScrolledPosition(0, 0));
                telefono.Hacer("scroll");
                Assert.Equal(21, Filas(telefono.Mostrar()));

                // Every charge was made today, so a Hasta of yesterday leaves no rows and shows
                // the empty message.
                telefono.Hacer($"type Hasta {DateTime.Today.AddDays(-1):yyyy-MM-dd}");
                Assert.Equal(0, Filas(telefono.Mostrar()));
                Assert.Contains("No hay datos", telefono.Mostrar());
            }
        }

        [Fact]
        public void CodigosQR_GuardadosAlEntrar_SeVenSinSesion_ConElBrilloAlMaximoSoloMientrasSeMuestran()
        {
            // Two plates, each with its own QR value on the server.
            var (email, token, _) = Cliente(2);
            var placas = ((JArray)Escenario.Llamar("GET", "PlatesV2", token: token)["Data"]).ToArray();
            using (var telefono = Escenario.Encender())
            {
                telefono.EntrarComo(email);
                telefono.EnPagina("MenuPrincipal");
                // The QR codes must still open after logging out, from the Identificacion screen.
                telefono.Hacer("tap icon:f0c9", "tap Cerrar sesión", "answer Sí", "tap Acceder");
                telefono.EnPagina("Identificacion");

                telefono.Hacer("tap Mis códigos QR");
                telefono.EnPagina("CodigosQR");
                Assert.Contains($"qr     {placas[0]["QR"]}", telefono.Mostrar());
                // Brightness is 1 while the codes are shown. The icon:f105 tap moves on to the
                // second plate's code and number.
                Assert.Equal(1f, telefono.Actividad.Window.Attributes.ScreenBrightness);
                telefono.Hacer("tap icon:f105");
                Assert.Contains($"qr     {placas[1]["QR"]}", telefono.Mostrar());
                Assert.Contains($"label  \"{placas[1]["ClientsPlateNumber"]}\"", telefono.Mostrar());

                telefono.Hacer("back");
                telefono.EnPagina("Identificacion");
                // After going back, brightness is negative, which on Android means the window no
                // longer overrides it.
                Assert.True(telefono.Actividad.Window.Attributes.ScreenBrightness < 0);
            }
        }

        [Fact]
        public void SinCodigosGuardados_NiMatriculaEnUnAparcamiento_SeAvisaYNoSeAbre()
        {
            // A client with no plates who has not logged in on this phone yet.
            var (email, _, _) = Cliente(0);
            using (var telefono = Escenario.Encender())
            {
                telefono.Hacer("tap España", "tap Acceder", "tap Mis códigos QR");
                // With no codes saved on the phone, the app warns and stays on Identificacion.
                Assert.Contains("No hay códigos QR guardados", telefono.Mostrar());
                telefono.Hacer("answer Aceptar");
                telefono.EnPagina("Identificacion");

                telefono.Hacer($"type CorreoEntry {email}", $"type ContraEntry {Escenario.Contrasena}", "tap AccesoBtn", "tap MÁS TARDE");
                telefono.EnPagina("MenuPrincipal");
                // The client has no plate inside a car park, so NUEVA CARGA only shows the scan
                // hint and then returns to MenuCargadores.
                telefono.Hacer("tap CARGADORES", "tap NUEVA CARGA");
                Assert.Contains("Escanea el código QR del cargador", telefono.Mostrar());
                telefono.Hacer("answer Aceptar");
                telefono.EnPagina("MenuCargadores");
            }
        }
    }
}

/*
 * UI tests that drive a simulated phone through the account menu's cards, plates and car-park
 * exclusion screens, and check what the screen shows against what the server returns through
 * Escenario.Llamar. Each test first builds a client on the server with Cliente: it registers, logs
 * in, submits card forms and attaches plates to cards by position. EnMiCuenta then opens the app
 * logged in on MenuMiCuenta. Card forms are hosted web pages, so RellenarFormularioDeLaWeb reads
 * the address the WebView shows and submits that form directly.
 */
using Movil;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Web;
using Xunit;

namespace Pegasus.Griffin.Tests.Jobs
{
    /// <summary>Jobs: payment cards, licence plates, car parks excluded for a plate.</summary>
    public class TarjetasMatriculasTests
    {
        /// <summary>A client with the cards (hosted form) and plates given, made on the server; answers its token.</summary>
        static string Cliente(out string email, string[] tarjetas, params (string numero, int tarjeta)[] matriculas)
        {
            email = Escenario.RegistrarCliente();
            // Logs in with the shared test password; the reply's Data carries both the token and
            // the ClientId that the card form needs.
            var login = Escenario.Llamar("POST", "LoginV2/Authenticate", new { Login = email, Password = Escenario.Contrasena, Platform = "AND" });
            // This token authorises every later server call and each card form submission.
            var token = (string)login["Data"]["CurrentToken"];
            foreach (var numero in tarjetas)
                Escenario.EnviarFormularioTarjeta(token, (int)login["Data"]["ClientId"], numero);
            // Cards are read only after all forms are sent, so each plate's tarjeta value is an
            // index into this list in server order; (matricula, 0) attaches the plate to the first
            // card listed.
            var ids = Tarjetas(token).Select(t => (long)t["ClientsCardId"]).ToList();
            foreach (var (numero, tarjeta) in matriculas)
                Assert.True((bool)Escenario.Llamar("POST", "PlatesV2", new { ClientsPlateNumber = numero, ClientsCardId = ids[tarjeta] }, token)["Success"]);
            return token;
        }

        /// <summary>Plate numbers are unique on the server; each test takes new ones.</summary>
        static string NuevaMatricula() => "M" + Guid.NewGuid().ToString("N")[..6].ToUpperInvariant();

        /// <summary>
        /// Returns the Data array as the server orders it; the tests index into it by position,
        /// such as [1] for the second card.
        /// </summary>
        static JArray Tarjetas(string token) => (JArray)Escenario.Llamar("GET", "ClientV2/Cards", null, token)["Data"];

        static JArray Matriculas(string token) => (JArray)Escenario.Llamar("GET", "PlatesV2", null, token)["Data"];

        /// <summary>The person reads the address the WebView shows and submits the card form there.</summary>
        static void RellenarFormularioDeLaWeb(Telefono telefono, string numero)
        {
            // Waits until the top page's type name ends in "Hpp"; if it never does, the screen
            // dump becomes the failure message.
            Assert.True(telefono.EsperarA(() => telefono.PaginaArriba?.GetType().Name.EndsWith("Hpp") == true), telefono.Mostrar());
            // Exactly one web element must be on screen, and its text is the page address.
            var url = new Uri(telefono.Ver().Elementos.Single(e => e.Tipo == "web").Texto);
            var q = HttpUtility.ParseQueryString(url.Query);
            // tokenId and clientId come from the query, and the path without its leading slash
            // picks the form; cardId is null unless the address carries one.
            Escenario.EnviarFormularioTarjeta(q["tokenId"], int.Parse(q["clientId"]), numero, url.AbsolutePath.TrimStart('/'), q["cardId"] == null ? null : long.Parse(q["cardId"]));
        }

        static Telefono EnMiCuenta(string email)
        {
            var telefono = Escenario.Encender();
            telefono.EntrarComo(email);
            // Dismisses the "MÁS TARDE" prompt shown after login, then opens the account menu
            // through the icon:f007 button.
            telefono.Hacer("tap MÁS TARDE", "tap icon:f007");
            telefono.EnPagina("MenuMiCuenta");
            return telefono;
        }

        [Fact]
        public void Tarjetas_AnadirAsignarMatriculasCambiarYBorrar()
        {
            var matricula = NuevaMatricula();
            // Starts with one card ending 1111 that holds the one plate.
            var token = Cliente(out var email, new[] { "4111111111111111" }, (matricula, 0));
            using var telefono = EnMiCuenta(email);

            telefono.Hacer("tap TARJETAS", "tap AÑADIR TARJETA");
            RellenarFormularioDeLaWeb(telefono, "5555555555554444");
            telefono.Hacer("back");
            // After a card is added and the form is closed, the app offers to move existing plates
            // onto the new card.
            telefono.EnPagina("AsignarMatriculasATarjetaNueva");
            Assert.Contains(matricula, telefono.Mostrar());
            telefono.Hacer("tap **** **** **** 1111", "tap SÍ, ASIGNAR", "answer Aceptar");
            telefono.EnPagina("MenuTarjetas");
            Assert.Contains("**** **** **** 4444 | 1 matrículas asignadas", telefono.Mostrar());
            // On the server the plate now points at the second card, the one ending 4444.
            Assert.Equal((long)Tarjetas(token)[1]["ClientsCardId"], (long)Matriculas(token)[0]["ClientsCardId"]);

            telefono.Hacer("row 2");
            var info = telefono.Mostrar();
            Assert.Contains("\"**** **** **** 4444\"", info);
            // The expected expiry is December of the current two-digit year plus 3; in 2024 that
            // is 24 + 3, so "12/2027".
            Assert.Contains($"\"12/20{DateTime.Today.Year % 100 + 3}\"", info);
            // Adds a second plate from the card's detail page, so the 4444 card then counts 2.
            telefono.Hacer("tap AgregarBtn", $"type NumeroEntry {NuevaMatricula()}", "tap GuardarBtn", "answer Aceptar");
            var lista = telefono.Mostrar();
            Assert.Contains("CardsView (2 rows)", lista);
            Assert.Contains("**** **** **** 4444 | 2 matrículas asignadas", lista);

            telefono.Hacer("row 2", "tap ChangeBtn");
            // Replacing the card through the form keeps its plates and only changes the digits
            // shown, to 0005.
            RellenarFormularioDeLaWeb(telefono, "378282246310005");
            telefono.Hacer("back");
            Assert.Contains("**** **** **** 0005 | 2 matrículas asignadas", telefono.Mostrar());

            // Deleting the second card, which holds plates, must be refused with an alert.
            telefono.Hacer("tap icon:f2ed#2", "answer Sí");
            Assert.Contains("No puedes eliminar una tarjeta con matrículas asignadas", telefono.Mostrar());
            // The first card, ending 1111, has no plates left, so its deletion goes through.
            telefono.Hacer("answer Aceptar", "tap icon:f2ed", "answer Sí", "answer Aceptar");
            Assert.Equal("0005", (string)Tarjetas(token).Single()["ClientsCardNumber"]);
            Assert.Contains("(1 rows)", telefono.Mostrar());
        }

        [Fact]
        public void Matriculas_CrearComoMiembroEditarYBorrar_LasTarjetasLoSiguen()
        {
            var (primera, otra) = (NuevaMatricula(), NuevaMatricula());
            var token = Cliente(out var email, new[] { "4111111111111111", "5555555555554444" }, (primera, 0));
            using var telefono = EnMiCuenta(email);

            telefono.Hacer("tap MATRÍCULAS");
            // With the network off, adding a plate shows the no-connection alert; the network is
            // back before the alert is dismissed.
            Escenario.Red(false);
            telefono.Hacer("tap AÑADIR MATRÍCULA");
            Assert.Contains("No hay conexión a internet.", telefono.Mostrar());
            Escenario.Red(true);
            telefono.Hacer("answer Aceptar");
            telefono.EnPagina("MenuMatriculas");
            telefono.Hacer("tap AÑADIR MATRÍCULA", $"type NumeroEntry {otra[..3]} {otra[3..]}", "pick CardPicker 1",
                "tap Soy miembro de una entidad asociada", "pick UniPicker Universidad Complutense de Madrid", "tap GuardarBtn");
            // Choosing an entity without a member number is caught by an alert before anything is
            // saved.
            Assert.Contains("Elige la entidad asociada e introduce tu número de miembro", telefono.Mostrar());
            telefono.Hacer("answer Aceptar", "type EstudianteEntry UCM-4471", "tap AcceptaCondicionesBtn", "tap GuardarBtn", "answer Aceptar");
            telefono.EnPagina("MenuMatriculas");
            Assert.Contains($"\"{otra}\"", telefono.Mostrar());
            var nueva = Matriculas(token)[1];
            // The server must hold the plate with member flag true, entity id 1 and the typed
            // member number.
            Assert.Equal((otra, true, 1, "UCM-4471"), ((string)nueva["ClientsPlateNumber"], (bool)nueva["AssociatedEntityMember"], (int)nueva["AssociatedEntityId"], (string)nueva["AssociatedEntityMemberId"]));

            // Edits the second plate: moves it to card 2 and changes the entity, which the server
            // records as entity id 2.
            telefono.Hacer("tap icon:f303#2", "pick CardPicker 2", "pick UniPicker Universitat de Barcelona", "tap AcceptaCondicionesBtn", "tap GuardarBtn", "answer Aceptar");
            nueva = Matriculas(token)[1];
            Assert.Equal(((long)Tarjetas(token)[1]["ClientsCardId"], 2), ((long)nueva["ClientsCardId"], (int)nueva["AssociatedEntityId"]));

            telefono.Hacer("back", "tap TARJETAS");
            // The 4444 card now shows the moved plate.
            Assert.Contains("**** **** **** 4444 | 1 matrículas asignadas", telefono.Mostrar());
            telefono.Hacer("back", "tap MATRÍCULAS", "tap icon:f2ed#2", "answer Sí", "answer Aceptar");
            Assert.Equal(primera, (string)Matriculas(token).Single()["ClientsPlateNumber"]);
            Assert.DoesNotContain(otra, telefono.Mostrar());
            telefono.Hacer("back", "tap TARJETAS");
            // Deleting the plate brings the 4444 card's count back to 0.
            Assert.Contains("**** **** **** 4444 | 0 matrículas asignadas", telefono.Mostrar());
        }

        [Fact]
        public void ExcluirAparcamientos_AnadirPaginarRechazarDuplicadaYBorrar()
        {
            var (a, b) = ("A" + NuevaMatricula(), "B" + NuevaMatricula());
            var token = Cliente(out var email, new[] { "4111111111111111" }, (a, 0), (b, 0));
            var matriculas = Matriculas(token).Select(m => (long)m["ClientsPlateId"]).ToList();
            // Five exclusions on the server: car parks 1 to 4 for plate a and car park 1 for plate
            // b.
            foreach (var (parque, matricula) in new[] { (1, 0), (2, 0), (3, 0), (4, 0), (1, 1) })
                Assert.True((bool)Escenario.Llamar("POST", $"ClientV2/CarParkException?CarParkId={parque}&ClientsPlateId={matriculas[matricula]}", null, token)["Success"]);
            using var telefono = EnMiCuenta(email);

            telefono.Hacer("tap EXCLUIR APARCAMIENTOS", "pick ParkPicker Atocha", $"pick PlatePicker {b}", "tap AddBtn", "answer Aceptar");
            var pagina = telefono.Mostrar();
            // With a sixth exclusion added in the app, the page holds 5 rows and shows a "2"
            // label, while the server returns all 6 in one request of up to 10.
            Assert.Contains("ParksView (5 rows)", pagina);
            Assert.Contains("label  \"2\"", pagina);
            Assert.Equal(6, (int)Escenario.Llamar("GET", "ClientV2/CarParkException?CurrentReg=0&RegsByPage=10", null, token)["Data"]["Exceptions"].Count());

            telefono.Hacer("tap icon:f105");
            // The next page lists the Sagrada Família exclusion for plate a.
            Assert.Contains($"1. icon:f540 | Sagrada Família | {a}", telefono.Mostrar());
            telefono.Hacer("pick ParkPicker Sagrada Família", $"pick PlatePicker {a}", "tap AddBtn");
            // Adding that same park and plate again is rejected by the app.
            Assert.Contains("Esta matrícula ya está excluida en este aparcamiento", telefono.Mostrar());

            telefono.Hacer("answer Aceptar", "row 1", "answer Sí", "answer Aceptar");
            var restantes = (JArray)Escenario.Llamar("GET", "ClientV2/CarParkException?CurrentReg=0&RegsByPage=10", null, token)["Data"]["Exceptions"];
            // Deleting row 1 removes the Sagrada Família exclusion on the server.
            Assert.DoesNotContain(restantes, e => (string)e["CarParkName"] == "Sagrada Família");
            Assert.Contains("ParksView (5 rows)", telefono.Mostrar());
        }

        [Fact]
        public void Reglas_MatriculaCortaSinTerminosYExclusionIncompleta_NoLleganAlServidor()
        {
            var token = Cliente(out var email, new[] { "4111111111111111" });
            using var telefono = EnMiCuenta(email);

            telefono.Hacer("tap MATRÍCULAS", "tap AÑADIR MATRÍCULA", "type NumeroEntry 12A", "pick CardPicker 1", "tap GuardarBtn");
            // "12A" is refused as a plate number.
            Assert.Contains("Introduce el número de matrícula", telefono.Mostrar());
            telefono.Hacer("answer Aceptar", $"type NumeroEntry {NuevaMatricula()}", "tap Soy miembro de una entidad asociada",
                "pick UniPicker Universitat de Barcelona", "type EstudianteEntry UB-1", "tap GuardarBtn");
            Assert.Contains("Debes aceptar los términos y condiciones", telefono.Mostrar());
            // Neither rejected attempt created a plate on the server.
            Assert.Empty(Matriculas(token));

            telefono.Hacer("answer Aceptar", "back", "back", "tap EXCLUIR APARCAMIENTOS", "tap AddBtn");
            // An exclusion needs a car park first and a plate second; each missing choice has its
            // own alert.
            Assert.Contains("Selecciona un aparcamiento", telefono.Mostrar());
            telefono.Hacer("answer Aceptar", "pick ParkPicker Atocha", "tap AddBtn");
            Assert.Contains("Selecciona una matrícula", telefono.Mostrar());
        }
    }
}

using Movil;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Pegasus.Griffin.Tests.Jobs
{
    /// <summary>Jobs: stay history and locking a stay, invoices and resending one, requesting an invoice.</summary>
    public class EstanciasFacturasTests
    {
        /// <summary>A client with a card, a plate (the server then records its stays and payments) and billing data, who has
        /// already rated the app and read the welcome message.</summary>
        static (string Email, string Token) Cliente()
        {
            // The order of these calls matters: the card form needs the client id, the plate needs
            // the card id the server has just created, and every later call needs the token.
            var email = Escenario.RegistrarCliente();
            var token = Escenario.Token(email);
            // The card page is posted as a browser would post it, so the card exists before the
            // list is read on the next line.
            Escenario.EnviarFormularioTarjeta(token, (int)Escenario.Llamar("GET", "ClientV2", token: token)["Data"]["ClientId"]);
            // Takes the first card listed, which is the one the form above created for this new
            // client.
            var tarjeta = (long)Escenario.Llamar("GET", "ClientV2/Cards", token: token)["Data"][0]["ClientsCardId"];
            // The plate is "L" plus the first seven hex digits of a new GUID, so it does not clash
            // with plates from earlier tests on the shared server.
            Assert.True((bool)Escenario.Llamar("POST", "PlatesV2", new { ClientsPlateNumber = "L" + Guid.NewGuid().ToString("N").Substring(0, 7), ClientsCardId = tarjeta }, token)["Success"]);
            Assert.True((bool)Escenario.Llamar("PUT", "ClientV2/Billing", new { Name = "Ana Ruiz SL", DocumentIdentifier = "B12345678", Address = "Calle Mayor 1", PostalCode = "28001", CityId = 28079, ProvinceId = 28, CountryId = 724 }, token)["Success"]);
            // Setting the rating choice to NUNCA and reading the message keep the rating page and
            // the message popup from getting in the way of the menu; neither answer is checked.
            Escenario.Llamar("PUT", "ClientV2/Rating", new { RatingChoice = "NUNCA", NextRating = DateTime.Now.AddDays(30) }, token);
            Escenario.Llamar("GET", "ClientV2/Message", token: token);
            return (email, token);
        }

        /// <summary>
        /// Fresh phone, first-start login, wait for MenuPrincipal, then tap the menu entry by its
        /// visible text; the caller disposes the phone.
        /// </summary>
        static Telefono Entrar(string email, string menu)
        {
            var telefono = Escenario.Encender();
            telefono.EntrarComo(email);
            telefono.EnPagina("MenuPrincipal");
            telefono.Hacer("tap " + menu);
            return telefono;
        }

        /// <summary>The purchases paid from one day to the end of another, newest first.</summary>
        static JArray Compras(string token, DateTime desde, DateTime hasta) =>
            (JArray)Escenario.Llamar("GET", $"ClientV2/Purchases?CurrentReg=0&RegsByPage=50&StartDate={desde:yyyy-MM-dd}&EndDate={hasta.AddDays(1):yyyy-MM-dd}", token: token)["Data"]["Purchases"];

        /// <summary>
        /// Counts label lines with exactly this text in a Mostrar dump; the two spaces after
        /// "label" are part of the dump format, and Regex.Escape keeps quotes and symbols literal.
        /// For example, six stay cards give 6 for "Importe total".
        /// </summary>
        static int Cuantas(string pantalla, string texto) => Regex.Matches(pantalla, Regex.Escape($"label  \"{texto}\"")).Count;

        [Fact]
        public void HistoricoTransitos_FiltraPorFechas_PaginaDeSeis_YBloqueaLaEstanciaActivaTrasConfirmar()
        {
            var (email, token) = Cliente();
            // Transitos asks the server for up to 50 stays from the first one; consulta appends
            // extra query filters.
            JArray Transitos(string consulta) => (JArray)Escenario.Llamar("GET", "TransitsV2?CurrentReg=0&RegsByPage=50" + consulta, token: token)["Data"]["Transits"];
            // Single throws unless exactly one stay has no exit date, so this setup must leave the
            // client with one active stay.
            var activa = Transitos("").Single(t => t["ExitDate"] == null);

            using (var telefono = Entrar(email, "ESTANCIAS"))
            {
                telefono.EnPagina("HistoricoTransitos");
                var pantalla = telefono.Mostrar();
                // The server was asked for up to 50 stays, yet the screen must show six "Importe
                // total" labels: the app's first page holds six.
                Assert.Equal(6, Cuantas(pantalla, "Importe total"));
                Assert.Contains("label  \"Aparcado\"", pantalla);
                // The second stay from the server must show its first applied rate, so the list
                // follows the server's order.
                Assert.Contains($"label  \"{(string)Transitos("")[1]["AppliedRates"][0]}\"", pantalla);

                // After tapping icon:f105 the screen must show a Devuelto stay and the label "2".
                telefono.Hacer("tap icon:f105");
                Assert.Contains("label  \"Devuelto\"", telefono.Mostrar());
                Assert.Contains("label  \"2\"", telefono.Mostrar());

                // Going back with icon:f104, then tapping icon:f09c and answering Cancelar, must
                // leave the active stay unlocked on the server: nothing is sent before confirming.
                telefono.Hacer("tap icon:f104", "tap icon:f09c", "answer Cancelar");
                Assert.False((bool)Transitos("").Single(t => (long)t["TransitId"] == (long)activa["TransitId"])["Locked"]);
                // Confirming with Bloquear and closing the notice with Aceptar must set Locked on
                // the server and show the label "Estancia bloqueada".
                telefono.Hacer("tap icon:f09c", "answer Bloquear", "answer Aceptar");
                Assert.True((bool)Transitos("").Single(t => (long)t["TransitId"] == (long)activa["TransitId"])["Locked"]);
                Assert.Contains("label  \"Estancia bloqueada\"", telefono.Mostrar());

                var (desde, hasta) = (DateTime.Today.AddDays(-12), DateTime.Today.AddDays(-3));
                // Covers 12 to 3 days ago; the server query below ends at T23:59:59 so that the
                // whole last day counts, and the screen count must match it.
                telefono.Hacer($"type Desde {desde:yyyy-MM-dd}", $"type Hasta {hasta:yyyy-MM-dd}");
                var enRango = Transitos($"&StartDate={desde:yyyy-MM-dd}&EndDate={hasta:yyyy-MM-dd}T23:59:59");
                // Between 2 and 6 stays keeps the result on one page of six, so the count on
                // screen must equal the server's count.
                Assert.InRange(enRango.Count, 2, 6);
                pantalla = telefono.Mostrar();
                Assert.Equal(enRango.Count, Cuantas(pantalla, "Importe total"));
                Assert.DoesNotContain("label  \"Aparcado\"", pantalla);
            }
        }

        /// <summary>
        /// Requests one invoice for each of the six newest purchases of the last 30 days, so that
        /// six invoices exist; facturas[5] below needs all six.
        /// </summary>
        [Fact]
        public void MenuFacturas_PaginaDeCinco_YReenviaUnaSoloTrasConfirmar()
        {
            var (email, token) = Cliente();
            foreach (var compra in Compras(token, DateTime.Today.AddDays(-30), DateTime.Today).Take(6))
                Assert.True((bool)Escenario.Llamar("POST", "InvoicesV2/Request", new { TicketsIds = new[] { (long)compra["PurchaseId"] } }, token)["Success"]);
            var facturas = (JArray)Escenario.Llamar("GET", "InvoicesV2?CurrentReg=0&RegsByPage=10", token: token)["Data"]["Invoices"];
            // The sixth invoice in the server's order is the one expected alone on the second
            // page.
            var ultima = (string)facturas[5]["InvoiceNumber"];

            using (var telefono = Entrar(email, "FACTURAS"))
            {
                telefono.EnPagina("MenuFacturas");
                // Five rows first and one row after icon:f105 show that this list pages by five.
                Assert.Contains("list   FacturasView (5 rows)", telefono.Mostrar());
                telefono.Hacer("tap icon:f105");
                Assert.Contains("list   FacturasView (1 rows)", telefono.Mostrar());
                Assert.Contains(ultima, telefono.Mostrar());

                // The first tap on the row is answered No and must send nothing; the second is
                // answered Sí and then Aceptar, and asks the server to resend the invoice.
                telefono.Hacer("row 1", "answer No");
                telefono.Hacer("row 1", "answer Sí", "answer Aceptar");
                // The server writes a "Copy of invoice" line to Correo. Wait for it, then
                // Assert.Single proves the No answer sent no copy. Correo is locked because the
                // server's output handler appends to it from another thread.
                Assert.True(telefono.EsperarA(() => { lock (Escenario.Correo) return Escenario.Correo.ToString().Contains($"Copy of invoice {ultima},"); }));
                lock (Escenario.Correo)
                    Assert.Single(Regex.Matches(Escenario.Correo.ToString(), Regex.Escape($"Copy of invoice {ultima},")));
            }
        }

        [Fact]
        public void HistoricoCompras_EligeEntrePaginas_RechazaLaSeleccionVacia_YLaFacturaApareceEnMenuFacturas()
        {
            var (email, token) = Cliente();
            // Covers 20 to 4 days ago; Compras adds one day to the end date so that the last day
            // is whole.
            var (desde, hasta) = (DateTime.Today.AddDays(-20), DateTime.Today.AddDays(-4));
            var compras = Compras(token, desde, hasta);
            // Six to ten purchases make a second page exist and compras[5] valid.
            Assert.InRange(compras.Count, 6, 10);
            // The second purchase is invoiced on the server beforehand, so the app must not let it
            // be chosen.
            Assert.True((bool)Escenario.Llamar("POST", "InvoicesV2/Request", new { TicketsIds = new[] { (long)compras[1]["PurchaseId"] } }, token)["Success"]);

            using (var telefono = Entrar(email, "FACTURAS"))
            {
                telefono.Hacer("tap SOLICITAR FACTURA", $"type Desde {desde:yyyy-MM-dd}", $"type Hasta {hasta:yyyy-MM-dd}");
                telefono.EnPagina("HistoricoCompras");
                telefono.Hacer("tap GuardarBtn");
                // Saving with nothing chosen must show this alert; Aceptar closes it.
                Assert.Contains("\"Selecciona al menos una compra.\"", telefono.Mostrar());
                telefono.Hacer("answer Aceptar");

                // The second purchase is already invoiced: tapping it chooses nothing.
                telefono.Hacer("row 2");
                // The button keeps its plain label with no count, so the tap on row 2 chose
                // nothing.
                Assert.Contains("label  \"Solicitar factura\"", telefono.Mostrar());
                // Row 1 here and row 1 after icon:f105 are chosen; the count "(2)" shows that the
                // first choice is kept across pages.
                telefono.Hacer("row 1", "tap icon:f105", "row 1");
                Assert.Contains("label  \"Solicitar factura (2)\"", telefono.Mostrar());
                telefono.Hacer("tap GuardarBtn", "answer Aceptar");

                telefono.EnPagina("MenuFacturas");
                // Invoice index 0, the newest, is the one just created by the app.
                var factura = (JObject)Escenario.Llamar("GET", "InvoicesV2?CurrentReg=0&RegsByPage=10", token: token)["Data"]["Invoices"][0];
                var numero = (string)factura["InvoiceNumber"];
                Assert.True(telefono.EsperarA(() => telefono.Mostrar().Contains(numero)));
                Assert.Contains("list   FacturasView (2 rows)", telefono.Mostrar());

                // Reads purchases again from 30 days ago to today to find the ones that now carry
                // the new invoice number.
                var ahora = Compras(token, desde.AddDays(-10), DateTime.Today);
                // Row 1 of the first page is compras[0], and row 1 of the second page is
                // compras[5] because this list pages by five; exactly these two must carry the
                // invoice.
                Assert.Equal(new[] { (long)compras[0]["PurchaseId"], (long)compras[5]["PurchaseId"] }.OrderBy(i => i),
                    ahora.Where(c => (string)c["InvoiceId"] == numero).Select(c => (long)c["PurchaseId"]).OrderBy(i => i));
                // The invoice total must be the two amounts added and rounded to cents, compared
                // to two decimals; for example, 3.40 and 5.15 give 8.55.
                Assert.Equal(Math.Round((double)compras[0]["Amount"] + (double)compras[5]["Amount"], 2), (double)factura["TotalAmount"], 2);
            }
        }
    }
}

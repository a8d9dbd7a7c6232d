/*
 * Tests of buying and managing multi-entry passes (read as contract type 1) and monthly
 * subscriptions (type 2) through the app. Each test checks the screen text and then the contracts
 * the server holds. Cliente registers a card and two plates with random numbers, and Entrar logs
 * in and opens one menu. Contratos and Comprar read and buy contracts directly on the server,
 * either to set up state before the app is opened or to check it afterwards.
 */
using Movil;
using Newtonsoft.Json.Linq;
using System;
using System.Globalization;
using System.Linq;
using Xunit;

namespace Pegasus.Griffin.Tests.Jobs
{
    /// <summary>Jobs: multi-entry passes, monthly subscriptions (Madrid: Plaza Mayor, Atocha).</summary>
    public class ContratosTests
    {
        /// <summary>
        /// The exact checkbox text, tapped through the "check:" command.
        /// </summary>
        const string Condiciones = "Acepto las condiciones del abono";

        /// <summary>A client with a card and two plates of its own.</summary>
        static (string Email, string Token, long[] Ids, string[] Matriculas) Cliente()
        {
            var email = Escenario.RegistrarCliente();
            var token = Escenario.Token(email);
            Escenario.EnviarFormularioTarjeta(token, (int)Escenario.Llamar("GET", "ClientV2", token: token)["Data"]["ClientId"]);
            var tarjeta = (long)Escenario.Llamar("GET", "ClientV2/Cards", token: token)["Data"][0]["ClientsCardId"];
            // Each plate is "K" plus six upper-case hex characters from a new Guid.
            var matriculas = new[] { "K" + Guid.NewGuid().ToString("N").Substring(0, 6).ToUpper(), "K" + Guid.NewGuid().ToString("N").Substring(0, 6).ToUpper() };
            foreach (var m in matriculas)
                Assert.True((bool)Escenario.Llamar("POST", "PlatesV2", new { ClientsPlateNumber = m, ClientsCardId = tarjeta }, token)["Success"]);
            // Ids are looked up by plate number, one GET per plate, so ids[i] always matches
            // matriculas[i] whatever order the server lists them in.
            var ids = matriculas.Select(m => (long)Escenario.Llamar("GET", "PlatesV2", token: token)["Data"].First(p => (string)p["ClientsPlateNumber"] == m)["ClientsPlateId"]).ToArray();
            return (email, token, ids, matriculas);
        }

        static Telefono Entrar(string email, string menu)
        {
            var telefono = Escenario.Encender();
            telefono.EntrarComo(email);
            // Taps NO first, then the named menu entry.
            telefono.Hacer("tap NO", "tap " + menu);
            return telefono;
        }

        /// <summary>
        /// Reads the first 50 of the client's contracts of that type.
        /// </summary>
        static JArray Contratos(string token, int tipo) =>
            (JArray)Escenario.Llamar("GET", $"ContractV2/Client?ContractTypeId={tipo}&CurrentReg=0&RegsByPage=50", token: token)["Data"]["ClientContracts"];

        /// <summary>
        /// Buys a contract for a single plate, asserting success. Renewal is off unless asked for.
        /// </summary>
        static void Comprar(string token, int tipo, long matricula, DateTime inicio, bool renovacion = false) =>
            Assert.True((bool)Escenario.Llamar("POST", "ContractV2/Buy", new { TypeId = tipo, ClientsPlateIds = new[] { matricula }, StartDate = inicio, AutoRenovation = renovacion }, token)["Success"]);

        [Fact]
        public void ComprarBono_HoyPideConfirmar_YSinCondicionesONoNoCompra()
        {
            var (email, token, _, matriculas) = Cliente();
            using (var telefono = Entrar(email, "BONOS"))
            {
                // Plaza Mayor lists its passes with their prices, and row 1 opens the purchase
                // page.
                telefono.Hacer("tap COMPRAR BONO", "pick ParkPicker Plaza Mayor");
                Assert.Contains("Bono 72 horas | 55,00 €", telefono.Mostrar());
                telefono.Hacer("row 1");
                telefono.EnPagina("ComprarBonoMultientrada");
                telefono.Hacer("tap l");
                Assert.Contains("2. icon:f540 | Plaza Mayor", telefono.Mostrar());
                // Buying before the conditions are accepted is refused, and the app stays on the
                // purchase page.
                telefono.Hacer("tap outside", $"pick MatriculasPicker {matriculas[0]}", "tap ComprarBtn");
                Assert.Contains("Debes aceptar las condiciones", telefono.Mostrar());
                telefono.EnPagina("ComprarBonoMultientrada");

                telefono.Hacer("answer Aceptar", "tap AcceptaCondicionesBtn", "tap ComprarBtn");
                // A pass starting today asks for confirmation. Answering No buys nothing, as the
                // empty contract list shows.
                Assert.Contains("The pass starts now", telefono.Mostrar());
                telefono.EnPagina("ComprarBonoMultientrada");
                telefono.Hacer("answer No");
                Assert.Empty(Contratos(token, 1));

                // Answering Sí completes the purchase, and the pass list shows its activation date
                // in Spanish short format.
                telefono.Hacer("tap ComprarBtn", "answer Sí");
                Assert.Contains("Bono comprado correctamente.", telefono.Mostrar());
                telefono.Hacer("answer Aceptar", "back");
                telefono.EnPagina("MenuBonosMultientrada");
                Assert.Contains($"Bono 24 horas |      Activación: {DateTime.Today.ToString("d", new CultureInfo("es-ES"))}", telefono.Mostrar());
            }
            // The server holds one active contract 101 for the first plate, at 22.
            var bono = Contratos(token, 1).Single();
            Assert.Equal(101, (int)bono["Contract"]["ContractId"]);
            Assert.Equal(22m, (decimal)bono["PurchaseAmount"]);
            Assert.Equal(matriculas[0], (string)bono["ClientsPlates"][0]["ClientsPlateNumber"]);
            Assert.True((bool)bono["Active"]);
        }

        [Fact]
        public void MisBonos_CargaMas_YCambiarLaFechaAHoyPideConfirmar()
        {
            var (email, token, ids, _) = Cliente();
            // Eleven passes for the second plate, starting on each of the next 11 days. primero is
            // the one that starts tomorrow.
            for (var dia = 1; dia <= 11; dia++)
                Comprar(token, 101, ids[1], DateTime.Today.AddDays(dia));
            var primero = (long)Contratos(token, 1).Single(k => ((DateTime)k["StartDate"]).Date == DateTime.Today.AddDays(1))["ClientsContractId"];
            using (var telefono = Entrar(email, "BONOS"))
            {
                // The list shows 10 rows at first, and a scroll loads the 11th.
                Assert.Contains("BonosView (10 rows)", telefono.Mostrar());
                telefono.Hacer("scroll");
                Assert.Contains("BonosView (11 rows)", telefono.Mostrar());

                // Row 11 is the pass starting tomorrow, as its detail page shows that date.
                telefono.Hacer("row 11");
                telefono.EnPagina("MiContratoDetalle");
                Assert.Contains($"\"{DateTime.Today.AddDays(1).ToString("d", new CultureInfo("es-ES"))}\"", telefono.Mostrar());
                telefono.Hacer("tap Válido en");
                Assert.Contains("1. icon:f540 | Atocha", telefono.Mostrar());
                // Moving the activation to today asks for confirmation as well. After Sí the
                // server has that pass starting today and active.
                telefono.Hacer("tap outside", "tap MostrarBtn", $"type \"Nueva fecha de activación\" {DateTime.Today:yyyy-MM-dd}", "tap EditarBtn");
                Assert.Contains("The pass starts now", telefono.Mostrar());
                telefono.Hacer("answer Sí");
                Assert.Contains("Fecha de activación cambiada correctamente.", telefono.Mostrar());
                telefono.Hacer("answer Aceptar");
                telefono.EnPagina("MenuBonosMultientrada");
            }
            var bono = Contratos(token, 1).Single(k => (long)k["ClientsContractId"] == primero);
            Assert.Equal(DateTime.Today, ((DateTime)bono["StartDate"]).Date);
            Assert.True((bool)bono["Active"]);
        }

        [Fact]
        public void ComprarAbono_ConOtraMatricula_YElAgotadoNoSeAbre()
        {
            var (email, token, _, matriculas) = Cliente();
            using (var telefono = Entrar(email, "ABONOS"))
            {
                // Atocha's second subscription is sold out. Choosing it only shows a message and
                // stays on the list.
                telefono.Hacer("tap COMPRAR ABONO", "pick ParkPicker Atocha", "row 2");
                Assert.Contains("Este abono está agotado.", telefono.Mostrar());
                telefono.Hacer("answer Aceptar");
                telefono.EnPagina("ListaAbonosMensuales");

                telefono.Hacer("row 1");
                telefono.EnPagina("ComprarAbonoMensual");
                // The month picker lists months by name and year in Spanish, and the first day of
                // next month is chosen.
                var mes = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(1).ToString("MMMM yyyy", new CultureInfo("es-ES"));
                // Renewal is turned on, the first plate is chosen and the second plate is added.
                // The total then shows 95,00 €.
                telefono.Hacer($"pick MesPicker {mes}", "pick RenovacionPicker Sí", $"pick MatriculasPicker {matriculas[0]}", $"pick PlatePicker {matriculas[1]}", "tap AddButton");
                Assert.Contains("95,00 €", telefono.Mostrar());
                telefono.Hacer("tap check:" + Condiciones, "tap ComprarBtn");
                Assert.Contains("Pago realizado correctamente.", telefono.Mostrar());
                telefono.Hacer("answer Aceptar", "back");
                telefono.EnPagina("MenuContratosAbonados");
                Assert.Contains("Abono mensual diurno |      Activación: 1/", telefono.Mostrar());
            }
            var abono = Contratos(token, 2).Single();
            Assert.Equal(202, (int)abono["Contract"]["ContractId"]);
            // The server's contract 202 starts on the first of next month, costs 95, renews and
            // holds both plates in the order they were given.
            Assert.Equal(new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(1), (DateTime)abono["StartDate"]);
            Assert.Equal(95m, (decimal)abono["PurchaseAmount"]);
            Assert.True((bool)abono["AutoRenovation"]);
            Assert.Equal(matriculas, abono["ClientsPlates"].Select(p => (string)p["ClientsPlateNumber"]));
        }

        [Fact]
        public void MiAbono_CambiaLaRenovacion_YPagaOtraMatricula()
        {
            var (email, token, ids, matriculas) = Cliente();
            // Subscription 201 is bought for today with the first plate only and renewal off, so
            // the app has something to change.
            Comprar(token, 201, ids[0], DateTime.Today);
            using (var telefono = Entrar(email, "ABONOS"))
            {
                telefono.Hacer("row 1");
                telefono.EnPagina("MiAbonoDetalle");
                // Saving the renewal choice is confirmed with a message.
                telefono.Hacer("pick RenovacionPicker Sí", "tap Guardar");
                Assert.Contains("Renovación automática actualizada.", telefono.Mostrar());

                // Adding the second plate costs 15,00 €, and paying it returns to the subscription
                // menu.
                telefono.Hacer("answer Aceptar", $"pick PlatePicker {matriculas[1]}", "tap AddButton");
                Assert.Contains("15,00 €", telefono.Mostrar());
                telefono.Hacer("tap ComprarBtn");
                Assert.Contains("Matrículas añadidas al abono correctamente.", telefono.Mostrar());
                telefono.Hacer("answer Aceptar");
                telefono.EnPagina("MenuContratosAbonados");
            }
            // Afterwards the contract renews, its PurchaseAmount is 135 and it holds both plates.
            var abono = Contratos(token, 2).Single();
            Assert.True((bool)abono["AutoRenovation"]);
            Assert.Equal(135m, (decimal)abono["PurchaseAmount"]);
            Assert.Equal(matriculas, abono["ClientsPlates"].Select(p => (string)p["ClientsPlateNumber"]));
        }
    }
}

/*
 * End-to-end tests drive the phone app through the meter screens and then read back through the
 * server API what it stored. Cliente makes a fresh client with a card and two plates.
 * EnParquimetros powers on a phone logged in as that client and opens one meter option. Zona and
 * Ticket fetch a zone contract and a stored ticket from the server. Prices hang on the clock, so
 * expected figures come from the shared rates service for the same zone and special days, and app
 * values are checked against both ends of that window.
 */
using Movil;
using Newtonsoft.Json.Linq;
using Pegasus.Griffin.ParkingMeterRates.Dtos;
using Pegasus.Griffin.ParkingMeterRates.Services;
using Pegasus.Griffin.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Pegasus.Griffin.Tests.Jobs
{
    /// <summary>
    /// Jobs: buy a meter ticket, ticket history and extension, pay off a fine (Madrid, Spain).
    /// Meter prices depend on the weekday and the hour, so figures are checked against 004's own
    /// computation for the same zone, start and end (a start taken before and after the app's own).
    /// </summary>
    public class ParquimetrosTests
    {
        /// <summary>
        /// A single instance is shared by all tests and used only to compute the expected amounts,
        /// end times and paid minutes.
        /// </summary>
        static readonly ParkingMeterRatesServices Tarifas = new ParkingMeterRatesServices();

        /// <summary>A client with a card and two plates of its own (the first brings the seeded fines).</summary>
        static (string Email, string Token, string[] Matriculas) Cliente()
        {
            var email = Escenario.RegistrarCliente();
            var token = Escenario.Token(email);
            // The card form needs the numeric ClientId, so the client record is read first with
            // the new token.
            Escenario.EnviarFormularioTarjeta(token, (int)Escenario.Llamar("GET", "ClientV2", token: token)["Data"]["ClientId"]);
            // Index 0 is taken as the card just added, since the client was registered a moment
            // ago.
            var tarjeta = (long)Escenario.Llamar("GET", "ClientV2/Cards", token: token)["Data"][0]["ClientsCardId"];
            // Each plate is "M" plus seven upper-case hex characters of a new GUID, so runs and
            // the two plates don't reuse a number.
            var matriculas = new[] { "M" + Guid.NewGuid().ToString("N").Substring(0, 7).ToUpper(), "M" + Guid.NewGuid().ToString("N").Substring(0, 7).ToUpper() };
            foreach (var m in matriculas)
                Assert.True((bool)Escenario.Llamar("POST", "PlatesV2", new { ClientsPlateNumber = m, ClientsCardId = tarjeta }, token)["Success"]);
            return (email, token, matriculas);
        }

        static Telefono EnParquimetros(string email, string opcion)
        {
            var telefono = Escenario.Encender();
            telefono.EntrarComo(email);
            // NO answers a prompt shown after login; then the meter menu and the requested option
            // are opened by their labels.
            telefono.Hacer("tap NO", "tap PARQUÍMETROS", "tap " + opcion);
            return telefono;
        }

        /// <summary>A meter zone as the server sends it, as 004's contract, and the meter's special days.</summary>
        static (ParkingMeterContractDto Zona, List<DiasEspecialesDto> Dias) Zona(string token, int parquimetro, int contrato)
        {
            // The meter's zones come as a list, and the one whose ContractId matches is kept;
            // First throws if none does.
            var z = (JObject)Escenario.Llamar("GET", $"ParkingMeterV2/PhysicalZones?ParkingMeterId={parquimetro}", token: token)["Data"].First(x => (int)x["ContractId"] == contrato);
            var zona = z.ToObject<ParkingMeterContractDto>();
            // The server sends one ContractsValidFrom object, while the DTO holds a list, so the
            // list is built by hand from that field.
            zona.ContractsValidFroms = new List<ParkingMeterValidFromDto> { z["ContractsValidFrom"].ToObject<ParkingMeterValidFromDto>() };
            // Special dates are fetched with the meter id passed as CarParkId.
            return (zona, Escenario.Llamar("GET", $"ParksV2/SpecialDates?CarParkId={parquimetro}", token: token)["Data"].ToObject<List<DiasEspecialesDto>>());
        }

        /// <summary>
        /// Only the first 50 transits are read; the first with the contract is returned, and First
        /// throws if that page has none.
        /// </summary>
        static JObject Ticket(string token, int contrato) =>
            (JObject)Escenario.Llamar("GET", "ParkingMeterV2/Transits?CurrentReg=0&RegsByPage=50", token: token)["Data"]["Transits"].First(t => (int)t["ContractId"] == contrato);

        [Fact]
        public void ComprarParquimetro_ZonaAzulAlPrecioDe004_YElServidorGuardaLaCompra()
        {
            var (email, token, matriculas) = Cliente();
            var (azul, dias) = Zona(token, 501, 601);
            var (residentes, _) = Zona(token, 501, 603);
            DateTime fechaFin;
            using (var telefono = EnParquimetros(email, "PAGAR PARQUÍMETRO"))
            {
                telefono.EnPagina("ComprarParquimetro");
                var vm = (ComprarParquimetroViewModel)telefono.PaginaArriba.BindingContext;

                // Type 4: fixed price; without a plate the purchase is refused.
                telefono.Hacer("pick ParquimetrosPicker Madrid - Centro", "pick ZonaPicker Zona verde 1 hora");
                Assert.Contains("1,80 €", telefono.Mostrar());
                telefono.Hacer("tap ComprarBtn");
                Assert.Contains("Revisa los datos del formulario. Error Code 8", telefono.Mostrar());
                telefono.Hacer("answer Aceptar");

                // Type 5: free, its end worked out by 004.
                var antes = DateTime.Now;
                telefono.Hacer("pick ZonaPicker Residentes");
                var despues = DateTime.Now;
                Assert.Equal(0m, vm.Importe);
                Assert.InRange(vm.FechaSeleccionada, Tarifas.CalculateWithMinutes(residentes, antes, residentes.Duration, dias).EndTime.AddMinutes(-1), Tarifas.CalculateWithMinutes(residentes, despues, residentes.Duration, dias).EndTime);

                // Blue zone: an end before the minimum is refused with the limits; one within them is priced by 004.
                telefono.Hacer($"pick MatriculaPicker {matriculas[0]}", "pick ZonaPicker Zona azul", "type EndTimePicker 00:00");
                Assert.Contains("La hora de fin debe estar entre", telefono.Mostrar());
                telefono.Hacer("answer Aceptar");
                antes = DateTime.Now;
                // 45 minutes past the app's own minimum keeps the end inside the allowed range.
                var fin = vm.FechaMinima.AddMinutes(45);
                telefono.Hacer($"type EndTimePicker {fin:HH:mm}");
                decimal importe;
                (importe, fechaFin) = telefono.EnUI(() => (vm.Importe, vm.FechaSeleccionada));
                despues = DateTime.Now;
                Assert.Equal(Tarifas.CalculateWithEndTime(azul, despues, fin, dias).EndTime, fechaFin);
                // A start taken later leaves fewer minutes to pay, so the amount for despues is
                // the lower bound and the one for antes the upper.
                Assert.InRange(importe, Tarifas.CalculateWithEndTime(azul, despues, fin, dias).Amount, Tarifas.CalculateWithEndTime(azul, antes, fin, dias).Amount);
                Assert.Contains(vm.ImporteFormat, telefono.Mostrar());

                telefono.Hacer("tap ComprarBtn");
                Assert.Contains("Pago realizado correctamente.", telefono.Mostrar());
                telefono.Hacer("answer Aceptar");
                telefono.EnPagina("MenuParquimetros");
            }
            // After the phone is closed, the server ticket must carry the chosen plate and the end
            // the app showed, and be priced from its own stored entry and exit.
            var ticket = Ticket(token, 601);
            Assert.Equal(matriculas[0], (string)ticket["ClientsPlateNumber"]);
            Assert.Equal(fechaFin, (DateTime)ticket["ExitDate"]);
            Assert.Equal(Tarifas.CalculateWithEndTime(azul, (DateTime)ticket["EntryDate"], (DateTime)ticket["ExitDate"], dias).Amount, (decimal)ticket["Amount"]);
        }

        /// <summary>
        /// Counts the elements of type "row" on the current screen.
        /// </summary>
        static int Filas(Telefono telefono) => telefono.Ver().Elementos.Count(e => e.Tipo == "row");

        [Fact]
        public void HistoricoParquimetros_FiltraYPagina_YAmpliaUnoActivoDesdeSuFin()
        {
            var (email, token, matriculas) = Cliente();
            var (azul, dias) = Zona(token, 501, 601);
            // One blue-zone ticket ends once 60 paid minutes have passed from now. Six more on
            // another meter, for the second plate, end now, so only the first is still active.
            var plazas = new[] { (501, 601, matriculas[0], Tarifas.CalculateWithMinutes(azul, DateTime.Now, 60, dias).EndTime) }
                .Concat(Enumerable.Range(0, 6).Select(i => (502, 612, matriculas[1], DateTime.Now)));
            foreach (var (parquimetro, contrato, matricula, fin) in plazas)
            {
                // The plate id is looked up by plate number, since the purchase takes
                // ClientsPlateId.
                var id = (long)Escenario.Llamar("GET", "PlatesV2", token: token)["Data"].First(p => (string)p["ClientsPlateNumber"] == matricula)["ClientsPlateId"];
                Assert.True((bool)Escenario.Llamar("POST", "ParkingMeterV2", new { ParkingMeterId = parquimetro, ContractId = contrato, EndTime = fin, ClientsPlateId = id }, token)["Success"]);
            }
            var original = Ticket(token, 601);
            DateTime finAmpliado;
            decimal importeAmpliado;
            using (var telefono = EnParquimetros(email, "HISTORIAL"))
            {
                telefono.EnPagina("HistoricoParquimetros");
                // All tickets were bought today, so an end date of yesterday leaves the list
                // empty.
                telefono.Hacer($"type Hasta {DateTime.Today.AddDays(-1):yyyy-MM-dd}");
                Assert.Contains("No hay datos", telefono.Mostrar());
                telefono.Hacer($"type Hasta {DateTime.Today:yyyy-MM-dd}");
                // The six tickets that end now offer no [Ampliar]. After the tap the list holds
                // one row, and that row can be extended.
                Assert.Equal(6, Filas(telefono));
                Assert.DoesNotContain("[Ampliar]", telefono.Mostrar());
                telefono.Hacer("tap icon:f105");
                Assert.Equal(1, Filas(telefono));
                Assert.Contains("[Ampliar]", telefono.Mostrar());

                // The extension starts at the ticket's end and is priced by 004 from there.
                telefono.Hacer("row 1");
                telefono.EnPagina("AmpliarParquimetro");
                var vm = (AmpliarParquimetroViewModel)telefono.PaginaArriba.BindingContext;
                // 30 minutes past the minimum end the view model allows.
                var fin = vm.FechaMinima.AddMinutes(30);
                telefono.Hacer($"type EndTimePicker {fin:HH:mm}");
                // The expected figures start from the original ticket's ExitDate rather than from
                // now.
                var esperado = Tarifas.CalculateWithEndTime(azul, (DateTime)original["ExitDate"], fin, dias);
                (importeAmpliado, finAmpliado) = telefono.EnUI(() => (vm.Importe, vm.FechaSeleccionada));
                Assert.Equal(esperado.Amount, importeAmpliado);
                Assert.Equal(esperado.EndTime, finAmpliado);
                telefono.Hacer("tap ComprarBtn");
                Assert.Contains("Pago realizado correctamente.", telefono.Mostrar());
                telefono.Hacer("answer Aceptar");
                telefono.EnPagina("HistoricoParquimetros");

                // A ticket that has run out (its end an hour of paid time ago) can no longer be extended.
                var salida = DateTime.Now;
                while (Tarifas.CalculateWithEndTime(azul, salida, DateTime.Now, dias).PaidMinutes < 60)
                    salida = salida.AddMinutes(-30);
                // The view model is built by hand around the real ticket's ids but with past
                // dates, without opening a page.
                var caducado = new AmpliarParquimetroViewModel(new TransitoParquimetro
                {
                    Id = (long)original["TransitId"], MatriculaId = (long)original["ClientsPlateId"], AparcamientoId = 501, ContratoId = 601,
                    FechaEntrada = salida.AddHours(-1), FechaSalida = salida,
                });
                Assert.True(telefono.EnUI(() => caducado.InicializarDatos()).Result.Success);
                // The latest allowed end is chosen so the refusal comes from the ticket having run
                // out, not from the chosen end.
                telefono.EnUI(() => caducado.FechaSeleccionada = caducado.FechaMaxima);
                Assert.Equal("Ya no se puede ampliar esta estancia.", telefono.EnUI(() => caducado.AmpliarParquimetro()).Result.Message);
            }
            // The server ticket ends at the extended time, and its amount is the original plus the
            // extension.
            var ticket = Ticket(token, 601);
            Assert.Equal(finAmpliado, (DateTime)ticket["ExitDate"]);
            Assert.Equal((decimal)original["Amount"] + importeAmpliado, (decimal)ticket["Amount"]);
        }

        [Fact]
        public void AnularMultas_SoloUnaPendienteEnPlazo_SePagaTrasConfirmarSuImporte()
        {
            var (email, token, _) = Cliente();
            using (var telefono = EnParquimetros(email, "ANULAR MULTA"))
            {
                telefono.EnPagina("AnularMultas");
                // Five fines fill the first page, the tap shows a page with one, and the other
                // icon returns to the five.
                Assert.Equal(5, Filas(telefono));
                telefono.Hacer("tap icon:f105");
                Assert.Equal(1, Filas(telefono));
                telefono.Hacer("tap icon:f104");
                Assert.Equal(5, Filas(telefono));

                // Rows 3 and 5: past the deadline and already paid; a tap asks nothing.
                telefono.Hacer("row 3", "row 5");
                // Taps on those rows raise no dialog at all.
                Assert.Empty(telefono.Ver().Dialogos);
                telefono.Hacer("row 2");
                Assert.Contains("¿Quieres anular esta multa pagando 6?", telefono.Mostrar());
                // Declining the 6 pays nothing, so only the 10 of row 1 gets paid.
                telefono.Hacer("answer No", "row 1");
                Assert.Contains("¿Quieres anular esta multa pagando 10?", telefono.Mostrar());
                telefono.Hacer("answer Sí");
                Assert.Contains("Pago realizado correctamente.", telefono.Mostrar());
                telefono.Hacer("answer Aceptar");
                telefono.EnPagina("MenuParquimetros");
            }
            // Only the top two fines are read, so the states are checked in the server's order.
            var multas = Escenario.Llamar("GET", "ParkingMeterV2/Fines?CurrentReg=0&RegsByPage=2", token: token)["Data"]["Fines"];
            Assert.Equal(new[] { 2, 1 }, multas.Select(m => (int)m["FineStateId"]));
            // The payment must appear among today's purchases as type 6 for 10.
            Assert.Contains(Escenario.Llamar("GET", "ClientV2/Purchases?CurrentReg=0&RegsByPage=50", token: token)["Data"]["Purchases"],
                p => (int)p["TypeId"] == 6 && (decimal)p["Amount"] == 10m && ((DateTime)p["PurchaseDate"]).Date == DateTime.Today);
        }

        [Fact]
        public void ComprarParquimetroRequest_FinAntesDe15Minutos_SoloCuentaEnZonaAzul()
        {
            // An end only 5 minutes away in the blue zone fails with code 4; the same request with
            // Azul off passes.
            var request = new ComprarParquimetroRequest { IdParquimetro = 501, IdContrato = 601, MatriculaId = 1, FechaFin = DateTime.Now.AddMinutes(5), Azul = true };
            Assert.False(request.IsValid());
            Assert.Equal(4, request.IsValidCode());
            request.Azul = false;
            Assert.True(request.IsValid());
        }
    }
}

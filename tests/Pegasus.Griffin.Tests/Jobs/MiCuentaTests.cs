/*
 * End-to-end tests of the account area: personal and billing data, settings, tutorials, the rating
 * prompt, the server message and push notifications. Clients are registered and set up straight on
 * the server through Escenario, the phone is driven by text commands, and results are checked both
 * on screen and by reading the server back. Several tests restart the phone on the same data
 * folder to see what the app remembers. Escenario.Red points the app at a closed port to raise the
 * no-connection alerts, and it is switched back before the phone needs the server again.
 */
using Movil;
using System;
using Xamarin.Forms;
using Xunit;

namespace Pegasus.Griffin.Tests.Jobs
{
    /// <summary>Jobs of my account: personal data, billing data, settings, tutorials, rating,
    /// server message, push notifications.</summary>
    public class MiCuentaTests
    {
        /// <summary>
        /// Gets a fresh token, reads the client record, and returns the id as text; callers parse
        /// it back to an int for the card form.
        /// </summary>
        static string Cliente(string email) => ((int)Escenario.Llamar("GET", "ClientV2", token: Escenario.Token(email))["Data"]["ClientId"]).ToString();

        /// <summary>Logs in from the first start and answers the card tutorial.</summary>
        static Telefono Entrar(string email, string tutorial = "MÁS TARDE")
        {
            // After login from a first start the card tutorial comes up; the answer given, MÁS
            // TARDE by default, must lead to MenuPrincipal.
            var telefono = Escenario.Encender();
            telefono.EntrarComo(email);
            telefono.EnPagina("Tutorial");
            telefono.Hacer("tap " + tutorial);
            telefono.EnPagina("MenuPrincipal");
            return telefono;
        }

        [Fact]
        public void DatosPersonales_SeCarganYSeGuardanConProvinciaYLocalidadEnCascada()
        {
            var email = Escenario.RegistrarCliente();
            using (var telefono = Entrar(email))
            {
                // An alert comes up after icon:f007 and is answered before MIS DATOS.
                telefono.Hacer("tap icon:f007", "answer Aceptar", "tap MIS DATOS");
                telefono.EnPagina("DatosCliente");
                // The form is loaded from the server, so the name field holds the registered name.
                Assert.Contains("NombreEntry \"\" = \"Ana\"", telefono.Mostrar());

                // The province is picked before the town, because the town picker depends on it.
                telefono.Hacer("type NombreEntry Anabel", "pick ProvinciaPicker Barcelona", "pick PuebloPicker L'Hospitalet de Llobregat",
                    "type CPEntry 08901", "tap GuardarBtn");
                // Saving without the e-mail confirmation is refused; once the confirmation
                // matches, the save goes through and the app returns to MenuMiCuenta.
                Assert.Contains("Los correos electrónicos no coinciden.", telefono.Mostrar());
                telefono.Hacer("answer Aceptar", $"type MailConfEntry {email}", "tap GuardarBtn", "answer Aceptar");
                telefono.EnPagina("MenuMiCuenta");
            }
            var datos = Escenario.Llamar("GET", "ClientV2", token: Escenario.Token(email))["Data"];
            // Read back from the server: the new name and postal code, and the province and city
            // ids stored for the picked names.
            Assert.Equal(("Anabel", 8, 8101, "08901"), ((string)datos["Name"], (int)datos["ProvinceId"], (int)datos["CityId"], (string)datos["PostalCode"]));
        }

        [Fact]
        public void PrimeraVez_SinAceptarLosTerminosNoSeGuarda()
        {
            // An account a car-park office opened (seed.json); the first login opens DatosCliente(true).
            using (var telefono = Escenario.Encender())
            {
                // An OK alert follows this first login before DatosCliente opens.
                telefono.Hacer("tap România", "tap Autentificare", "type CorreoEntry ion.popa@example.com", "type ContraEntry Birou2024", "tap AccesoBtn", "answer OK");
                telefono.EnPagina("DatosCliente");
                // Every field is filled except the terms acceptance, so saving must fail with the
                // Romanian terms message.
                telefono.Hacer("type ApellidoEntry Popa", "type NIFEntry 1790203123456", "type \"Data nașterii\" 1979-02-03", "type TelefonoEntry 0722111222",
                    "type MailConfEntry ion.popa@example.com", "pick ProvinciaPicker Cluj", "pick PuebloPicker Turda", "type CPEntry 401001", "tap GuardarBtn");
                Assert.Contains("Trebuie să accepți termenii și condițiile.", telefono.Mostrar());
            }
            // A CityId still at 0 on the server shows that nothing was saved.
            Assert.Equal(0, (int)Escenario.Llamar("GET", "ClientV2", token: Escenario.Token("ion.popa@example.com", "Birou2024"))["Data"]["CityId"]);
        }

        [Fact]
        public void Facturacion_EnRumaniaGuardaElRegistroMercantil_YHabilitaLasFacturas()
        {
            var email = Escenario.RegistrarCliente();
            // The client has a card but no billing data yet; the visibility checks below show
            // invoices turning available once billing is saved.
            Escenario.EnviarFormularioTarjeta(Escenario.Token(email), int.Parse(Cliente(email)));
            using (var telefono = Escenario.Encender())
            {
                // The client's language (es-ES) comes with the login; the country stays Romania.
                telefono.Hacer("tap România", "tap Autentificare", $"type CorreoEntry {email}", $"type ContraEntry {Escenario.Contrasena}", "tap AccesoBtn", "tap MÁS TARDE");
                telefono.EnPagina("MenuPrincipal");
                // Runs on the UI thread because it reads a view of the page.
                Assert.True(telefono.EnUI(() => telefono.PaginaArriba.FindByName<BoxView>("FacturasDisabled").IsVisible));

                // The first save leaves out the identity document and must be refused with that
                // message.
                telefono.Hacer("tap icon:f007", "tap FACTURACIÓN", "pick PaisPicker România", "pick ProvinciaPicker Cluj", "pick PuebloPicker Turda",
                    "type NombreEntry Pop SRL", "type TradeEntry J12/345/2020", "type DireccionEntry Strada Unirii 5", "type CpEntry 401001", "tap GuardarBtn");
                Assert.Contains("Introduce el documento de identidad.", telefono.Mostrar());
                // Reopening FACTURACIÓN after a successful save must show the trade register
                // number read back.
                telefono.Hacer("answer Aceptar", "type NIFEntry RO123456", "tap GuardarBtn", "answer Aceptar", "tap FACTURACIÓN");
                Assert.Contains("TradeEntry \"\" = \"J12/345/2020\"", telefono.Mostrar());

                telefono.Hacer("back", "back");
                telefono.EnPagina("MenuPrincipal");
                Assert.False(telefono.EnUI(() => telefono.PaginaArriba.FindByName<BoxView>("FacturasDisabled").IsVisible));
                telefono.Hacer("tap FACTURAS");
                telefono.EnPagina("MenuFacturas");
            }
            var factura = Escenario.Llamar("GET", "ClientV2/Billing", token: Escenario.Token(email))["Data"];
            // The server keeps the document, the trade register number and the city id of the
            // picked town.
            Assert.Equal(("RO123456", "J12/345/2020", 55268), ((string)factura["DocumentIdentifier"], (string)factura["TradeRegisterNumber"], (int)factura["City"]));
        }

        [Fact]
        public void Ajustes_LeenYGuardanLasPreferenciasEnElServidor_YElIdiomaCambiaLaApp()
        {
            var email = Escenario.RegistrarCliente();
            var token = Escenario.Token(email);
            // Setting 2 is turned off before login, so the screen must show it unchecked.
            Escenario.Llamar("PUT", "ClientV2/Setting?SettingId=2&Value=false", token: token);
            bool Preferencia(int id) => (bool)Escenario.Llamar("GET", $"ClientV2/Setting?SettingId={id}", token: token)["Data"];

            using (var telefono = Entrar(email))
            {
                telefono.Hacer("tap icon:f007", "answer Aceptar");
                // With the app pointed at a closed port, opening AJUSTES shows the no-connection
                // alert; the address is restored before the alert is closed, so the next opening
                // reaches the server.
                Escenario.Red(false);
                telefono.Hacer("tap AJUSTES");
                Assert.Contains("No hay conexión a internet.", telefono.Mostrar());
                Escenario.Red(true);
                telefono.Hacer("answer Aceptar");
                telefono.EnPagina("MenuMiCuenta");

                telefono.Hacer("tap AJUSTES");
                var pantalla = telefono.Mostrar();
                Assert.Contains("Salida de un aparcamiento = [ ]", pantalla);
                Assert.Contains("Recibir ofertas e información comercial = [ ]", pantalla);
                Assert.Contains("Errores en una carga = [x]", pantalla);

                telefono.Hacer("tap Recibir ofertas e información comercial", "tap Errores en una carga");
                // Each tap saves on its own: wait until setting 3 is on and 9 is off on the
                // server, while 2 stays off.
                Assert.True(telefono.EsperarA(() => Preferencia(3) && !Preferencia(9)));
                Assert.False(Preferencia(2));

                // Picking English relabels the settings at once and is stored as the client's
                // culture, which the login below reads back.
                telefono.Hacer("pick IdiomaBox English");
                Assert.Contains("Leaving a car park = [ ]", telefono.Mostrar());
            }
            var sesion = Escenario.Llamar("POST", "LoginV2/Authenticate", new { Login = email, Password = Escenario.Contrasena, Platform = "AND" });
            Assert.Equal("en-GB", (string)sesion["Data"]["CultureId"]);
        }

        [Fact]
        public void Tutoriales_TarjetaMatriculaYFacturacion_MasTardeVuelveYNoYaNo()
        {
            var email = Escenario.RegistrarCliente();
            string datos;
            using (var telefono = Escenario.Encender())
            {
                datos = telefono.Actividad.FilesDir;
                telefono.EntrarComo(email);
                telefono.EnPagina("Tutorial");
                // SÍ opens the card page, where a dialog is waited for and answered; the card is
                // then posted straight to the server, as a browser would post it.
                telefono.Hacer("tap SÍ");
                telefono.EnPagina("CrearTarjetaHpp");
                Assert.True(telefono.EsperarA(() => telefono.Plataforma.Dialogs.Count > 0));
                telefono.Hacer("answer Aceptar");
                Escenario.EnviarFormularioTarjeta(Escenario.Token(email), int.Parse(Cliente(email)));
                // Going back once the card exists leads to CrearMatricula.
                telefono.Hacer("back");
                telefono.EnPagina("CrearMatricula");
                telefono.Hacer("answer Aceptar", "type NumeroEntry 1234ABC", "pick CardPicker 1", "tap GuardarBtn", "answer Aceptar");
                telefono.EnPagina("MenuMatriculas");
            }
            // Every restart on the same folder opens the billing tutorial; MÁS TARDE and NO lead
            // to MenuPrincipal, SÍ leads to DatosFacturacion.
            foreach (var (respuesta, pagina) in new[] { ("MÁS TARDE", "MenuPrincipal"), ("SÍ", "DatosFacturacion"), ("NO", "MenuPrincipal") })
                using (var telefono = Escenario.Encender(datos))
                {
                    telefono.EnPagina("TutorialFacturacion");
                    telefono.Hacer("tap " + respuesta);
                    telefono.EnPagina(pagina);
                }
            // After the NO answer the billing tutorial is not shown again; this start opens
            // MostrarFicheroPopup instead.
            using (var telefono = Escenario.Encender(datos))
                telefono.EnPagina("MostrarFicheroPopup");
        }

        [Fact]
        public void TutorialDeMatriculas_SinConexion_AvisaYVuelveAlMenu()
        {
            var email = Escenario.RegistrarCliente();
            Escenario.EnviarFormularioTarjeta(Escenario.Token(email), int.Parse(Cliente(email)));
            // With a using declaration, the phone stays open until the end of the test.
            using var telefono = Escenario.Encender();
            telefono.EntrarComo(email);
            telefono.EnPagina("Tutorial");
            Escenario.Red(false);
            telefono.Hacer("tap SÍ");
            Assert.Contains("No hay conexión a internet.", telefono.Mostrar());
            Escenario.Red(true);
            telefono.Hacer("answer Aceptar");
            telefono.EnPagina("MenuPrincipal");

            // A plate added later from my account redraws only the plate list on screen.
            telefono.Hacer("tap icon:f007", "tap MATRÍCULAS", "tap AÑADIR MATRÍCULA",
                "type NumeroEntry M" + Guid.NewGuid().ToString("N")[..6], "pick CardPicker 1", "tap GuardarBtn", "answer Aceptar");
            telefono.EnPagina("MenuMatriculas");
            // The phone's Fallos list must stay empty after the plate is added.
            Assert.Empty(telefono.Fallos);
        }

        [Fact]
        public void Valoracion_AhoraAbreLaTienda_MasTardeYNuncaSeGuardanYSeRespetan()
        {
            var email = Escenario.RegistrarCliente();
            var token = Escenario.Token(email);
            // The message is read here so that the restarts below come up without the server
            // message popup.
            Escenario.Llamar("GET", "ClientV2/Message", token: token);
            // Valorar stores a choice with a next date one day in the past, so the rating page is
            // due at the next start.
            void Valorar(string eleccion) => Escenario.Llamar("PUT", "ClientV2/Rating", new { RatingChoice = eleccion, NextRating = DateTime.Now.AddDays(-1) }, token);
            string Eleccion() => (string)Escenario.Llamar("GET", "ClientV2/Rating", token: token)["Data"]["RatingChoice"];

            string datos;
            // This first login, with the tutorial answered NO, only serves to keep the data
            // folder.
            using (var telefono = Entrar(email, "NO"))
                datos = telefono.Actividad.FilesDir;
            using (var telefono = Escenario.Encender(datos))
            {
                telefono.EnPagina("Valoracion");
                telefono.Hacer("tap MÁS TARDE");
                telefono.EnPagina("MenuPrincipal");
            }
            // MÁS TARDE stores NO and pushes the next prompt about 30 days ahead, so NextRating
            // must be later than 29 days from now.
            Assert.Equal("NO", Eleccion());
            Assert.True((DateTime)Escenario.Llamar("GET", "ClientV2/Rating", token: token)["Data"]["NextRating"] > DateTime.Now.AddDays(29));
            using (var telefono = Escenario.Encender(datos))
            {
                telefono.EnPagina("MenuPrincipal");
                // Two seconds without a Valoracion page show that the postponement is respected.
                Assert.False(telefono.EsperarA(() => telefono.PaginaArriba.GetType().Name == "Valoracion", TimeSpan.FromSeconds(2)));
            }

            Valorar("NO");
            using (var telefono = Escenario.Encender(datos))
            {
                Uri tienda = null;
                // Records the URI the app opens; the handler is removed right after the tap, and
                // the URI must be a Google Play page.
                Action<Uri> abierto = uri => tienda = uri;
                Xamarin.Essentials.Launcher.Opened += abierto;
                telefono.EnPagina("Valoracion");
                telefono.Hacer("tap VALORAR");
                Xamarin.Essentials.Launcher.Opened -= abierto;
                Assert.StartsWith("https://play.google.com/", tienda?.ToString());
            }
            // Rating now is stored as SI.
            Assert.Equal("SI", Eleccion());

            Valorar("NO");
            using (var telefono = Escenario.Encender(datos))
            {
                telefono.EnPagina("Valoracion");
                telefono.Hacer("tap NO, GRACIAS");
            }
            // NO, GRACIAS stores NUNCA; the restart below must not prompt even though Valorar sets
            // the next date in the past.
            Assert.Equal("NUNCA", Eleccion());
            Valorar("NUNCA");
            using (var telefono = Escenario.Encender(datos))
            {
                telefono.EnPagina("MenuPrincipal");
                Assert.False(telefono.EsperarA(() => telefono.PaginaArriba.GetType().Name == "Valoracion", TimeSpan.FromSeconds(2)));
            }
        }

        [Fact]
        public void MensajeDelServidor_SeMuestraAlAbrirElMenuUnaVez()
        {
            var email = Escenario.RegistrarCliente();
            string datos;
            // This first login, with the tutorial answered NO, only serves to keep the data
            // folder.
            using (var telefono = Entrar(email, "NO"))
                datos = telefono.Actividad.FilesDir;
            using (var telefono = Escenario.Encender(datos))
            {
                // The server message opens as a popup on the next start; closing it leads to the
                // menu and clears ShowMessage on the server.
                telefono.EnPagina("MostrarFicheroPopup");
                Assert.Contains("Bienvenido / Welcome", telefono.Mostrar());
                telefono.Hacer("tap CERRAR");
                telefono.EnPagina("MenuPrincipal");
            }
            Assert.False((bool)Escenario.Llamar("GET", "ClientV2/Check", token: Escenario.Token(email))["Data"]["ShowMessage"]);
        }

        [Fact]
        public void Push_ElTokenDelMovilSeEnviaAlEntrar_YSoloSeMuestranLasQueTraenTexto()
        {
            var email = Escenario.RegistrarCliente();
            var dispositivo = "tok-" + Guid.NewGuid().ToString("N");
            using (var telefono = Escenario.Encender())
            {
                // The device token is handed to the phone before login; after login the server's
                // output in Correo must tie this e-mail to that token.
                telefono.Hacer($"push token={dispositivo}");
                telefono.EntrarComo(email);
                telefono.Hacer("tap MÁS TARDE");
                Assert.True(telefono.EsperarA(() => { lock (Escenario.Correo) return Escenario.Correo.ToString().Contains($"[push] notifications for {email} go to device {dispositivo}"); }));

                telefono.Hacer("push title=\"Salida\" body=\"Tu vehículo 1234ABC ha salido\"");
                Assert.Contains("alert  \"Salida\" \"Tu vehículo 1234ABC ha salido\"", telefono.Mostrar());
                // A push that has a title but no body must show no alert.
                telefono.Hacer("answer Aceptar", "push title=\"Vacío\"");
                Assert.DoesNotContain("alert", telefono.Mostrar());
            }
        }
    }
}

/*
 * Exercises the app's data layer. ApiServices calls go to a local HttpListener, or to a port with
 * nothing behind it, and the tests check how those calls report failures. They also check the
 * minimum-version gate and the field checks of the request models. The server address and token
 * live in the static ModGlobal, so each test sets them before calling ApiServices.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Pegasus.Griffin.Models.ResponseModels;
using Pegasus.Griffin.Tests.Jobs;
using Xunit;

namespace Pegasus.Griffin.Tests.App
{
    public class DataLayerTests
    {
        [Fact]
        public async Task ApiServices_NonSuccessStatus_GivesServerOrTokenError_WithBearerToken()
        {
            // PuertoLibre finds a loopback port that is free at the moment. UsarServidor then
            // points the country's base address at it, so the ApiServices calls below reach this
            // listener.
            var puerto = PuertoLibre();
            UsarServidor(puerto);
            ModGlobal.Token = "abc123";
            using var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{puerto}/");
            listener.Start();
            var cabeceras = new List<string>();
            // The server task answers exactly two requests in turn, first with 500 and then with
            // 401, and records each request's path and Authorization header. The two calls below
            // are awaited one after the other, so the plates call gets the 500 and the settings
            // call gets the 401.
            var servidor = Task.Run(async () =>
            {
                foreach (var codigo in new[] { 500, 401 })
                {
                    var ctx = await listener.GetContextAsync();
                    cabeceras.Add(ctx.Request.Url.AbsolutePath + " " + ctx.Request.Headers["Authorization"]);
                    ctx.Response.StatusCode = codigo;
                    ctx.Response.Close();
                }
            });

            var matriculas = await ApiServices.ObtenerMatriculas();
            var preferencia = await ApiServices.ActualizarPreferencias(true, 3);
            await servidor;

            // A 500 becomes SERVER_ERROR with null Data, while a 401 becomes TOKEN_INCORRECT.
            Assert.Equal((false, (int)ResponseResults.SERVER_ERROR, null), (matriculas.Success, matriculas.Result, matriculas.Data));
            Assert.Equal((false, ResponseResults.TOKEN_INCORRECT), (preferencia.Success, preferencia.ResultEnum));
            Assert.False(string.IsNullOrEmpty(matriculas.ResultMessage));
            // Both requests sent the token from ModGlobal.Token with the "Bearer " prefix.
            Assert.Equal(new[] { "/PlatesV2 Bearer abc123", "/ClientV2/Setting Bearer abc123" }, cabeceras);
        }

        [Fact]
        public async Task ApiServices_UnreachableServer_GivesNoConnection()
        {
            // Nothing listens on the port that was just released, so the connection fails and the
            // call reports NO_CONNECTION with Data left at default(DateTime).
            UsarServidor(PuertoLibre());
            ModGlobal.Token = null;

            var respuesta = await ApiServices.ObtenerHoraUTCServidor();

            Assert.Equal((false, ResponseResults.NO_CONNECTION, default(DateTime)), (respuesta.Success, respuesta.ResultEnum, respuesta.Data));
            Assert.False(string.IsNullOrEmpty(respuesta.ResultMessage));
        }

        [Fact]
        public void VersionGate_RefusesOnlyAMinimumAboveTheAppsVersion()
        {
            // With the app at 0.1.2, a minimum of 0.1.1 or 0.1.2 passes and only 0.1.3 is refused.
            Assert.Equal("0.1.2", ModGlobal.Version);
            Assert.True(Utils.VersionCorrecta("0.1.1"));
            Assert.True(Utils.VersionCorrecta("0.1.2"));
            Assert.False(Utils.VersionCorrecta("0.1.3"));
        }

        [Fact]
        public void Requests_RejectEmptyFieldAndBadEmail()
        {
            // Xamarin.Forms started by Forms.Init, as the app starts it.
            using var telefono = Escenario.Encender();
            ModGlobal.IdiomaActual = Constantes.Espanol;

            var registro = new RegistroRequest { Nombre = "Ana", Apellido = "Ruiz", NIF = "12345678Z", FechaNacimiento = new DateTime(1990, 5, 1), Email = "ana@example.com",
                Contrasena = "clave1234", CodigoPostal = "28001", Telefono = "600123456", Ciudad = 1, Provincia = 1, Pais = 724 };
            // A fully filled request passes. An emptied surname fails, and so does "ana@example",
            // which has no dot after the @.
            Assert.True(registro.IsValid());
            registro.Apellido = "";
            Assert.False(registro.IsValid());
            registro.Apellido = "Ruiz";
            registro.Email = "ana@example";
            Assert.False(registro.IsValid());

            // Login passes with a subdomain in the email. It fails with an empty password or with
            // no @ in the email.
            Assert.True(new LoginRequest("ana@example.com", "clave1234").IsValid());
            Assert.True(new LoginRequest("ana@correo.example.info", "clave1234").IsValid());
            Assert.False(new LoginRequest("ana@example.com", "").IsValid());
            Assert.False(new LoginRequest("ana.example.com", "clave1234").IsValid());
        }

        private static void UsarServidor(int puerto)
        {
            ModGlobal.PaisActual = new PaisEVTEREN("Prueba", "EUR", "€", "€", Constantes.Espanol, 724, $"http://127.0.0.1:{puerto}/", "", "", 0.10m, false, new Xamarin.Forms.Maps.Position(0, 0));
        }

        private static int PuertoLibre()
        {
            // Port 0 makes the OS pick a free loopback port. The listener is stopped at once so
            // the port is free for the code under test.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var puerto = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return puerto;
        }
    }
}

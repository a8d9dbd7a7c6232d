using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Pegasus.Griffin.Models.ResponseModels;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace Pegasus.Griffin.Tests.App
{
    public class DataLayerTests
    {
        [Fact]
        public async Task ApiServices_NonSuccessStatus_GivesServerOrTokenError_WithBearerToken()
        {
            var puerto = PuertoLibre();
            UsarServidor(puerto);
            ModGlobal.Token = "abc123";
            using var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{puerto}/");
            listener.Start();
            var cabeceras = new List<string>();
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

            Assert.Equal((false, (int)ResponseResults.SERVER_ERROR, null), (matriculas.Success, matriculas.Result, matriculas.Data));
            Assert.Equal((false, ResponseResults.TOKEN_INCORRECT), (preferencia.Success, preferencia.ResultEnum));
            Assert.False(string.IsNullOrEmpty(matriculas.ResultMessage));
            Assert.Equal(new[] { "/PlatesV2 Bearer abc123", "/ClientV2/Setting Bearer abc123" }, cabeceras);
        }

        [Fact]
        public async Task ApiServices_UnreachableServer_GivesNoConnection()
        {
            UsarServidor(PuertoLibre());
            ModGlobal.Token = null;

            var respuesta = await ApiServices.ObtenerHoraUTCServidor();

            Assert.Equal((false, ResponseResults.NO_CONNECTION, default(DateTime)), (respuesta.Success, respuesta.ResultEnum, respuesta.Data));
            Assert.False(string.IsNullOrEmpty(respuesta.ResultMessage));
            Assert.Equal(10, await ApiServices.ObtenerZoom());
        }

        [Fact]
        public void CalculoTarifaParquimetros_BlueZone_GivesEngineFigures()
        {
            // Monday: paid 09:00-13:59 at 0.02/min and 16:00-19:59 at 0.03/min, free otherwise.
            // Day 7 (the fallback): free until 09:59, paid from 10:00.
            var zona = JsonConvert.DeserializeObject<TipoContrato>(@"{ ""ContractId"": 7, ""Name"": ""Azul"", ""ContractTypeId"": 3, ""Duration"": 120,
                ""ContractsValidFrom"": { ""ValidFrom"": ""2020-01-01T00:00:00"", ""ParkingMeterMinStayMinutes"": 15, ""ParkingMeterMaxStayMinutes"": 240, ""ContractWeekdays"": [
                  { ""Day"": 1, ""ContractsDaySlots"": [
                    { ""BottomTime"": ""00:00:00"", ""TopTime"": ""08:59:00"", ""EVTEREN"": false },
                    { ""BottomTime"": ""09:00:00"", ""TopTime"": ""13:59:00"", ""EVTEREN"": true, ""ContractsSlotRanges"": [ { ""BottomMinutes"": 0, ""TopMinutes"": -1, ""Amount"": 0.02 } ] },
                    { ""BottomTime"": ""14:00:00"", ""TopTime"": ""15:59:00"", ""EVTEREN"": false },
                    { ""BottomTime"": ""16:00:00"", ""TopTime"": ""19:59:00"", ""EVTEREN"": true, ""ContractsSlotRanges"": [ { ""BottomMinutes"": 0, ""TopMinutes"": -1, ""Amount"": 0.03 } ] },
                    { ""BottomTime"": ""20:00:00"", ""TopTime"": ""23:59:00"", ""EVTEREN"": false } ] },
                  { ""Day"": 7, ""ContractsDaySlots"": [
                    { ""BottomTime"": ""00:00:00"", ""TopTime"": ""09:59:00"", ""EVTEREN"": false },
                    { ""BottomTime"": ""10:00:00"", ""TopTime"": ""23:59:00"", ""EVTEREN"": true, ""ContractsSlotRanges"": [ { ""BottomMinutes"": 0, ""TopMinutes"": -1, ""Amount"": 0.05 } ] } ] } ] } }");
            var calculo = new CalculoTarifaParquimetros(zona, null);
            var festivo = new CalculoTarifaParquimetros(zona, new List<DiasEspeciales> { new DiasEspeciales { SpecialDate = new DateTime(2024, 3, 4), Day = 7 } });
            var inicio = new DateTime(2024, 3, 4, 13, 30, 20);

            // 30 min x 0.02 before the free 14:00-15:59, then 30 min x 0.03: 1.50, ending 16:30.
            var porMinutos = calculo.CalcularPorMinutos(60, inicio);
            var porFecha = calculo.CalcularPorFecha(new DateTime(2024, 3, 4, 16, 30, 0), inicio);

            Assert.Equal((new DateTime(2024, 3, 4, 16, 30, 0), 1.50m), (porMinutos.HoraFin, porMinutos.Importe));
            Assert.Equal((porMinutos.HoraFin, porMinutos.Importe), (porFecha.HoraFin, porFecha.Importe));
            Assert.Equal(240, zona.ValidezContratos.MaximoTiempoAzul);
            Assert.Equal(new DateTime(2024, 3, 4, 16, 0, 0), calculo.ObtenerFechaCobrable(new DateTime(2024, 3, 4, 14, 20, 0)));
            Assert.Equal(new DateTime(2024, 3, 4, 10, 0, 0), festivo.ObtenerFechaCobrable(new DateTime(2024, 3, 4, 9, 30, 0)));
        }

        [Fact]
        public void Requests_RejectEmptyFieldAndBadEmail()
        {
            if (Application.Current == null)
            {
                Device.PlatformServices = DispatchProxy.Create<IPlatformServices, Plataforma>();
                DependencyService.RegisterSingleton(DispatchProxy.Create<ISystemResourcesProvider, Plataforma>());
                DependencyService.RegisterSingleton(DispatchProxy.Create<IDeserializer, Plataforma>());
                Application.Current = new Application();
            }
            ModGlobal.IdiomaActual = Constantes.Espanol;

            var registro = new RegistroRequest { Nombre = "Ana", Apellido = "Ruiz", NIF = "12345678Z", FechaNacimiento = new DateTime(1990, 5, 1), Email = "ana@example.com",
                Contrasena = "clave1234", CodigoPostal = "28001", Telefono = "600123456", Ciudad = 1, Provincia = 1, Pais = 724 };
            Assert.True(registro.IsValid());
            registro.Apellido = "";
            Assert.False(registro.IsValid());
            registro.Apellido = "Ruiz";
            registro.Email = "ana@example";
            Assert.False(registro.IsValid());

            Assert.True(new LoginRequest("ana@example.com", "clave1234").IsValid());
            Assert.False(new LoginRequest("ana@example.com", "").IsValid());
            Assert.False(new LoginRequest("ana.example.com", "clave1234").IsValid());
        }

        private static void UsarServidor(int puerto)
        {
            ModGlobal.PaisActual = new PaisEVTEREN("Prueba", "EUR", "€", "€", Constantes.Espanol, 724, $"http://127.0.0.1:{puerto}/", "", "", 0.10m, false, new Xamarin.Forms.Maps.Position(0, 0));
        }

        private static int PuertoLibre()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var puerto = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return puerto;
        }

        /// <summary>
        /// The little of Xamarin.Forms' platform that the request models reach: an Android runtime,
        /// no system resources, and empty saved properties.
        /// </summary>
        public class Plataforma : DispatchProxy
        {
            protected override object Invoke(MethodInfo metodo, object[] args)
            {
                switch (metodo.Name)
                {
                    case "get_RuntimePlatform": return Device.Android;
                    case "GetAssemblies": return AppDomain.CurrentDomain.GetAssemblies();
                    case "GetSystemResources": return new ResourceDictionary();
                    case "DeserializePropertiesAsync": return Task.FromResult<IDictionary<string, object>>(new Dictionary<string, object>());
                    default: return metodo.ReturnType.IsValueType && metodo.ReturnType != typeof(void) ? Activator.CreateInstance(metodo.ReturnType) : null;
                }
            }
        }
    }
}

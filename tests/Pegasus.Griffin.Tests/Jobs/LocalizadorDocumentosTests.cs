/*
 * Tests the car-park finder and the information documents. The finder test reads the car parks and
 * the zoom radius from the server, starts the phone at a fixed position, and checks pins, the city
 * filter, map centring and the services page against that data; another test denies the location
 * permission. The documents test compares each side-menu document with the English text files
 * embedded in the app assembly, and the chargers page with the server's text.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using Xunit;

namespace Pegasus.Griffin.Tests.Jobs
{
    /// <summary>Jobs: find a car park (map, list, services), read the information documents.</summary>
    public class LocalizadorDocumentosTests
    {
        /// <summary>
        /// Formats coordinates the way the map line prints them: invariant culture for a dot as the
        /// decimal mark, and at most five decimals with trailing zeros dropped, so 40.4 and -3.69
        /// give "centred on (40.4, -3.69)".
        /// </summary>
        static string Centro(JToken p) =>
            string.Format(CultureInfo.InvariantCulture, "centred on ({0:0.#####}, {1:0.#####})", (double)p["GeoLocationX"], (double)p["GeoLocationY"]);

        [Fact]
        public void Localizador_PinesDelServidor_FiltroDeCiudad_FilaYPinCentranElMapa_YServicios()
        {
            // Called with no token: the car-park list is read without a session.
            var parques = (JArray)Escenario.Llamar("GET", "ParksV2/City")["Data"];
            var zoom = (int)Escenario.Llamar("GET", "LocationV2/Zoom")["Data"];
            JToken Parque(string nombre) => parques.Single(p => (string)p["Name"] == nombre);

            // The phone reports position 39.47,-0.38, and the map must start centred there.
            using (var telefono = Escenario.Encender(posicion: "39.47,-0.38"))
            {
                telefono.Hacer("tap España", "tap Buscar aparcamiento");
                telefono.EnPagina("Localizador");
                var pantalla = telefono.Mostrar();
                // Every car park from the server becomes a pin, and the radius is the server's
                // zoom value.
                Assert.Contains($"Mapa {parques.Count} pins, centred on (39.47, -0.38), radius {zoom} km", pantalla);
                // Each car park's marker as SuperMarkerPin draws it: wide with the free-space count, square without.
                Assert.Contains(parques, p => !(bool)p["ReceivesFreeSpaces"]);
                // Without a session the header has no account button.
                Assert.DoesNotContain("icon:f007", pantalla);
                // A pin is 160x95 when its car park ReceivesFreeSpaces and 65x95 otherwise; the
                // Assert.Contains above makes sure the narrow case occurs.
                foreach (var p in parques)
                    Assert.Matches($"pin    \"{p["Name"]}\" .* marker {((bool)p["ReceivesFreeSpaces"] ? 160 : 65)}x95", pantalla);

                // Choosing Madrid must leave two rows, with Atocha second; tapping row 2 centres
                // the map on Atocha.
                telefono.Hacer("pick CityPicker Madrid", "row 2");
                pantalla = telefono.Mostrar();
                Assert.Contains("list   ParksView (2 rows)", pantalla);
                Assert.Contains("2. icon:f540 | Atocha | Libre", pantalla);
                Assert.Contains(Centro(Parque("Atocha")), pantalla);

                // A pin of another city switches the city and its list.
                telefono.Hacer("tap Sagrada Família");
                pantalla = telefono.Mostrar();
                Assert.Contains("CityPicker \"Buscar aparcamiento\" = Barcelona", pantalla);
                Assert.Contains("1. icon:f540 | Sagrada Família | Libre", pantalla);
                Assert.Contains(Centro(Parque("Sagrada Família")), pantalla);

                telefono.Hacer("tap Ver servicios");
                telefono.EnPagina("Caracteristicas");
                pantalla = telefono.Mostrar();
                var sagrada = Parque("Sagrada Família");
                Assert.Contains((string)sagrada["Address"], pantalla);
                Assert.Contains((string)sagrada["Rate"], pantalla);
                // The number of rows must equal the car park's Characteristics count from the
                // server, and each name must appear.
                Assert.Contains($"list   ServicesView ({sagrada["Characteristics"].Count()} rows)", pantalla);
                foreach (var c in sagrada["Characteristics"])
                    Assert.Contains((string)c["Name"], pantalla);
            }
        }

        [Fact]
        public void Localizador_SinPermisoDeUbicacion_AvisaYVuelve()
        {
            using (var telefono = Escenario.Encender())
            {
                // Set before the finder opens, so the app sees the permission denied; two alerts
                // follow, and then the app is back on Principal.
                Permissions.Status[typeof(Permissions.LocationWhenInUse)] = PermissionStatus.Denied;
                telefono.Hacer("tap España", "tap Buscar aparcamiento");
                Assert.Contains("Necesitamos tu ubicación", telefono.Mostrar());
                telefono.Hacer("answer Aceptar");
                Assert.Contains("No hay permiso para usar tu ubicación", telefono.Mostrar());
                telefono.Hacer("answer Aceptar");
                telefono.EnPagina("Principal");
            }
        }

        [Fact]
        public void Documentos_DelMenuLateral_EnInglesSinFicheroDelIdioma_YCargadoresDelServidor()
        {
            // The chargers text comes from the server for es-ES; each of its non-blank lines must
            // appear on MostrarFicheroV2.
            var cargadores = (string)Escenario.Llamar("GET", "Files/Charger?CultureId=es-ES")["Data"];
            // Any type from the app assembly gives access to its embedded resources.
            var app = typeof(Views.MostrarFichero).Assembly;

            using (var telefono = Escenario.Encender())
            {
                // From the registration page, icon:f0c9 and the terms link are tapped below.
                telefono.Hacer("tap España", "tap Acceder", "tap Regístrate");
                // Pairs of link text and resource base name; every document is checked against its
                // English text, the resource ending in EN.txt.
                var documentos = new[]
                {
                    ("Contacto", "Contacto"), ("Preguntas frecuentes", "FAQ"), ("Privacidad y condiciones", "TerminosCondiciones"),
                    ("Condiciones de los abonos", "TextoAbonados"), ("Condiciones de los bonos", "TextoMultientradas"),
                };
                foreach (var (enlace, fichero) in documentos)
                {
                    telefono.Hacer("tap icon:f0c9", "tap " + enlace);
                    telefono.EnPagina("MostrarFichero");
                    var pantalla = telefono.Mostrar();
                    // Each trimmed, non-blank line of the resource must appear on screen; a line
                    // starting with "[" loses its first three characters before the check.
                    using (var texto = new StreamReader(app.GetManifestResourceStream($"Pegasus.Griffin.Views.{fichero}EN.txt")))
                        foreach (var linea in texto.ReadToEnd().Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0))
                            Assert.Contains(linea.StartsWith("[") ? linea.Substring(3) : linea, pantalla);
                    // back returns to the registration page before the next link is opened.
                    telefono.Hacer("back");
                }

                telefono.Hacer("tap los términos y condiciones");
                telefono.EnPagina("MostrarFichero");
                Assert.Contains("Terms and conditions", telefono.Mostrar());
                telefono.Hacer("back", "tap icon:f0c9", "tap Condiciones de los cargadores");
                telefono.EnPagina("MostrarFicheroV2");
                var cargas = telefono.Mostrar();
                foreach (var linea in cargadores.Split('\n').Where(l => l.Trim().Length > 0))
                    Assert.Contains(linea.Trim(), cargas);
            }
        }
    }
}

/*
 * Tests the first-start country choice and the language switch, each across restarts of the phone.
 * The first phone's FilesDir is kept and passed to Escenario.Encender, so later phones start as
 * the same app reopened; this checks what the app stores as well as what it shows.
 */
using Xamarin.Forms;
using Xunit;

namespace Pegasus.Griffin.Tests.Jobs
{
    /// <summary>Jobs: choose the country on first start, change the language.</summary>
    public class InicioTests
    {
        [Fact]
        public void ElegirPais_AbrePrincipalEnSuIdioma_YUnReinicioVuelveAPrincipal()
        {
            string datos;
            using (var telefono = Escenario.Encender())
            {
                // Kept so that the next phones start on this phone's saved data.
                datos = telefono.Actividad.FilesDir;
                telefono.EnPagina("SeleccionarPais");
                var pantalla = telefono.Mostrar();
                Assert.Contains("España", pantalla);
                Assert.Contains("România", pantalla);

                telefono.Hacer("tap România");
                telefono.EnPagina("Principal");
                Assert.Contains("[Autentificare]", telefono.Mostrar());
                // Assert.Same requires the current country to be the Constantes.Romania instance
                // itself, not an equal copy.
                Assert.Same(Constantes.Romania, ModGlobal.PaisActual);
            }
            using (var telefono = Escenario.Encender(datos))
            {
                telefono.EnPagina("Principal");
                Assert.Contains("[Autentificare]", telefono.Mostrar());
                // Data kept from a country the app no longer offers, with no language: the app asks for the country again.
                telefono.EnUI(() =>
                {
                    // Changes the stored properties on the UI thread; Wait makes the save finish
                    // before the phone is disposed and the next one reads the folder.
                    Application.Current.Properties["PaisEVTEREN"] = "250";
                    Application.Current.Properties.Remove("Idioma");
                    return Application.Current.SavePropertiesAsync();
                }).Wait();
            }
            using (var telefono = Escenario.Encender(datos))
                telefono.EnPagina("SeleccionarPais");
        }

        [Fact]
        public void CambiarIdioma_DesdePrincipal_CambiaLosTextosYSeGuarda()
        {
            string datos;
            using (var telefono = Escenario.Encender())
            {
                datos = telefono.Actividad.FilesDir;
                telefono.Hacer("tap España");
                Assert.Contains("[Acceder]", telefono.Mostrar());

                telefono.Hacer("tap Idioma", "pick IdiomaBox English");
                telefono.EnPagina("Principal");
                Assert.Contains("[Sign in]", telefono.Mostrar());
            }
            // A restart on the same folder must come up in English, so the choice was saved.
            using (var telefono = Escenario.Encender(datos))
                Assert.Contains("[Sign in]", telefono.Mostrar());
        }
    }
}

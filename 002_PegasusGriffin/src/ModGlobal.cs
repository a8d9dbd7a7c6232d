using Pegasus.Griffin.Models.ResponseModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pegasus.Griffin
{
    /// <summary>
    /// Estado global de la aplicación: país e idioma actuales, sesión del cliente y versión
    /// </summary>
    public static class ModGlobal
    {
        #region PAIS E IDIOMA

        /// <summary>
        /// País elegido; su ConnectionString es la dirección del servidor (Constantes.API_URL)
        /// </summary>
        public static PaisEVTEREN PaisActual { get; set; }
        public static Idioma IdiomaActual { get; set; }
        public static RecursosLocalizados RecursosIdioma { get; set; }

        public static List<PaisEVTEREN> PaisesDisponibles = new List<PaisEVTEREN> { Constantes.Espana, Constantes.Romania };
        public static List<Idioma> IdiomasDisponibles = new List<Idioma> { Constantes.Espanol, Constantes.English, Constantes.Romana };

        #endregion

        #region SESION

        /// <summary>
        /// Token de la sesión; vacío o null sin sesión
        /// </summary>
        public static string Token { get; set; }

        /// <summary>
        /// -1 sin sesión
        /// </summary>
        public static int ClientId { get; set; } = -1;

        #endregion

        #region VERSION

        private static readonly Version VersionEnsamblado = typeof(ModGlobal).Assembly.GetName().Version;

        public static int VersionMajor = VersionEnsamblado.Major;
        public static int VersionMinor = VersionEnsamblado.Minor;
        public static int VersionCompilation = VersionEnsamblado.Build;
        /// <summary>
        /// "mayor.menor.compilación", la forma que compara Utils.VersionCorrecta
        /// </summary>
        public static string Version = $"{VersionMajor}.{VersionMinor}.{VersionCompilation}";

        public static string AndroidStoreURL = "https://store-android.example/pegasus.griffin";
        public static string iOSStoreURL = "https://store-ios.example/pegasus.griffin";

        #endregion

        /// <summary>
        /// Código de operación del servidor ("0", "1"…) a su valor de ResponseResults
        /// </summary>
        public static Dictionary<string, int> CODIGOERROR = Enum.GetValues(typeof(ResponseResults)).Cast<int>().ToDictionary(x => x.ToString(), x => x);
    }
}

/*
 * Holds system-level constants of the shared Constantes class: a version label, device build names
 * and the navigation bar color. COLOR_HEADER is the hex that NuevoMainPage applies to the bar
 * background, and it matches the MenuFondo resource color.
 */
using Xamarin.Forms;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Pegasus.Griffin.Models;
using System.IO.Compression;

namespace Pegasus.Griffin
{
    #region |  CONSTANT  |

    // CONSTANTES
    public static partial class Constantes
    {
        // VERSIÓN DE SISTEMA
        internal const string VersionSystem = "V 5.7.1 - 2024/12/1 12:00";

        // BUILD
        internal const string Generic = "Generic";
        internal const string Xiaomi = "Xiaomi";
        internal const string Google = "Google";
        internal const string Samsung = "Samsung";
        internal const string Honor = "Honor";
        internal const string iPhone = "iPhone";
        internal const string BuildIos = "iOS";

        // COLOR DE CABECERA (MenuFondo)
        internal const string COLOR_HEADER = "#003770";
    }

    #endregion
}

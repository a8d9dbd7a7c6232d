using Android.Views;
using Pegasus.Griffin.Droid;
using Pegasus.Griffin.Recursos;
using Xamarin.Forms;

[assembly: Dependency(typeof(BrightnessService))]
namespace Pegasus.Griffin.Droid
{
    /// <summary>
    /// The activity window's brightness: SetBrightness fixes it (0 to 1) and ResetBrightness goes
    /// back to the brightness the user chose on the phone.
    /// </summary>
    public class BrightnessService : IBrightnessService
    {
        public void SetBrightness(float factor)
        {
            CambiarBrillo(factor);
        }

        public void ResetBrightness()
        {
            CambiarBrillo(WindowManagerLayoutParams.BrightnessOverrideNone);
        }

        private static void CambiarBrillo(float brillo)
        {
            var ventana = MainActivity.Actual.Window;
            var atributos = ventana.Attributes;
            atributos.ScreenBrightness = brillo;
            ventana.Attributes = atributos;
        }
    }
}

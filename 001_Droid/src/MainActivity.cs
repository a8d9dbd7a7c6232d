using Android.App;
using Android.OS;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Pegasus.Griffin.Droid
{
    [Activity(Label = "Griffin", MainLauncher = true)]
    public class MainActivity : FormsAppCompatActivity
    {
        /// <summary>
        /// The activity on screen; BrightnessService changes its window.
        /// </summary>
        internal static MainActivity Actual { get; private set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Actual = this;

            Forms.Init(this, savedInstanceState);

            // EvteRen scales its sizes from the screen size in dp, so it is set before the app is created.
            var metricas = Resources.DisplayMetrics;
            EvteRen.ScreenWidth = (int)(metricas.WidthPixels / metricas.Density);
            EvteRen.ScreenHeight = (int)(metricas.HeightPixels / metricas.Density);
            EvteRen.Density = metricas.Density;

            LoadApplication(new EvteRen());
        }
    }
}

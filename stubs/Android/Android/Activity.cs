// Stands in for Mono.Android's Android.App.Activity and what 001_Droid reaches through it: the
// [Activity] attribute, the window and its brightness, the display metrics and Instrumentation,
// which drives an activity's life cycle as Android does.
using System;
using Android.OS;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
    }

    public class Activity : Android.Content.Context
    {
        public Activity()
        {
            Window = new Android.Views.Window();
            Resources = new Android.Content.Res.Resources();
        }

        public Android.Views.Window Window { get; }

        public Android.Content.Res.Resources Resources { get; }

        /// <summary>The app's private folder (Context.FilesDir); whoever starts the activity sets it.</summary>
        public string FilesDir { get; set; }

        public bool IsFinishing { get; private set; }

        protected internal virtual void OnCreate(Bundle savedInstanceState) { }
        protected internal virtual void OnStart() { }
        protected internal virtual void OnStop() { }
        protected internal virtual void OnDestroy() { }

        /// <summary>The hardware back key; by default it closes the activity.</summary>
        public virtual void OnBackPressed() => Finish();

        public void Finish() => IsFinishing = true;
    }

    /// <summary>Calls an activity's life-cycle methods, as the system does.</summary>
    public class Instrumentation
    {
        public void CallActivityOnCreate(Activity activity, Bundle icicle) => activity.OnCreate(icicle);
        public void CallActivityOnStart(Activity activity) => activity.OnStart();
        public void CallActivityOnStop(Activity activity) => activity.OnStop();
        public void CallActivityOnDestroy(Activity activity) => activity.OnDestroy();
    }
}

namespace Android.Views
{
    public class Window
    {
        public WindowManagerLayoutParams Attributes { get; set; } = new WindowManagerLayoutParams();
    }

    public class WindowManagerLayoutParams
    {
        /// <summary>ScreenBrightness value meaning "the user's preferred brightness".</summary>
        public const float BrightnessOverrideNone = -1f;

        /// <summary>0 (dark) to 1 (full), or BrightnessOverrideNone.</summary>
        public float ScreenBrightness { get; set; } = BrightnessOverrideNone;
    }
}

namespace Android.Content.Res
{
    public class Resources
    {
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();
    }
}

namespace Android.Util
{
    public class DisplayMetrics
    {
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
        public float Density { get; set; }
    }
}

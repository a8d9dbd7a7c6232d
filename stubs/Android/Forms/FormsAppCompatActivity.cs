// Stands in for Xamarin.Forms' Android platform (Xamarin.Forms.Platform.Android.dll): the activity that
// shows a Forms Application, and the platform that tells pages when they appear, enables them and
// shows their alerts until the person answers.
using System;
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        public Platform Platform { get; private set; }

        protected void LoadApplication(Application application)
        {
            Platform = new Platform(application, this, Looper.MainLooper);
        }

        protected internal override void OnStart()
        {
            base.OnStart();
            Platform?.Application.SendStart();
        }

        protected internal override void OnStop()
        {
            base.OnStop();
            Platform?.Application.SendSleep();
        }

        protected internal override void OnDestroy()
        {
            base.OnDestroy();
            Platform?.Detach();
        }

        /// <summary>The back key goes to the main page (a NavigationPage pops); when it does not
        /// take it, the activity closes.</summary>
        public override void OnBackPressed()
        {
            if (Platform == null || !Platform.SendBackButtonPressed())
                base.OnBackPressed();
        }
    }

    public class Platform
    {
        readonly List<AlertArguments> dialogos = new List<AlertArguments>();
        readonly Looper looper;
        Page visible;

        internal Platform(Application application, global::Android.Content.Context context, Looper looper)
        {
            Application = application;
            Context = context;
            this.looper = looper;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (p, a) => dialogos.Add(a));
            looper.Idle += Refresh;
            looper.Post(Refresh);
        }

        public Application Application { get; }

        /// <summary>The activity, which renderers are made with.</summary>
        public global::Android.Content.Context Context { get; }

        /// <summary>Pages that other libraries draw above the application (popups), bottom first.</summary>
        public Func<IEnumerable<Page>> OverlayPages { get; set; }

        /// <summary>Open alerts, the newest last.</summary>
        public IReadOnlyList<AlertArguments> Dialogs => dialogos;

        /// <summary>The page the person sees under any popup: the current page of the main
        /// navigation page.</summary>
        public Page VisiblePage => (Application.MainPage as NavigationPage)?.CurrentPage ?? Application.MainPage;

        /// <summary>Answers the alert with its Accept or Cancel text. Returns false when the answer
        /// is neither.</summary>
        public bool Answer(AlertArguments alerta, string respuesta)
        {
            if (Igual(respuesta, alerta.Accept))
                alerta.SetResult(true);
            else if (Igual(respuesta, alerta.Cancel))
                alerta.SetResult(false);
            else
                return false;
            dialogos.Remove(alerta);
            return true;
        }

        internal void Detach()
        {
            looper.Idle -= Refresh;
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
        }

        internal bool SendBackButtonPressed() => Application.MainPage?.SendBackButtonPressed() ?? false;

        /// <summary>After each burst of UI work: enables every page on screen (so pending alerts come
        /// out) and sends Disappearing/Appearing when the visible page has changed.</summary>
        void Refresh()
        {
            var paginas = new List<Page>();
            if (Application.MainPage != null)
            {
                paginas.Add(Application.MainPage);
                if (Application.MainPage is NavigationPage navegacion)
                    paginas.AddRange(navegacion.Navigation.NavigationStack);
            }
            if (OverlayPages != null)
                paginas.AddRange(OverlayPages());
            foreach (var pagina in paginas)
                if (!pagina.IsPlatformEnabled)
                    pagina.IsPlatformEnabled = true;

            var ahora = VisiblePage;
            if (ahora != visible)
            {
                var antes = visible;
                visible = ahora;
                antes?.SendDisappearing();
                ahora?.SendAppearing();
            }
        }

        static bool Igual(string a, string b) =>
            b != null && string.Equals(a?.Trim(), b.Trim(), StringComparison.CurrentCultureIgnoreCase);
    }
}

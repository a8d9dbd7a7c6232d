// Stands in for Xamarin.Forms' Android platform (Xamarin.Forms.Platform.Android.dll): the activity that
// shows a Forms Application, and the platform that tells pages when they appear, enables them and
// shows their alerts, action sheets and prompts until the person answers.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        bool empezada;

        public Platform Platform { get; private set; }

        protected void LoadApplication(Application application)
        {
            if (!Forms.IsInitialized)
                throw new InvalidOperationException("Call Forms.Init() before LoadApplication.");
            Platform = new Platform(application, Looper.MainLooper);
        }

        protected internal override void OnStart()
        {
            base.OnStart();
            if (!empezada)
                Platform?.Application.SendStart();
            else
                Platform?.Application.SendResume();
            empezada = true;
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

        /// <summary>The back key goes to the top modal page, else to the main page (a NavigationPage
        /// pops); when no page takes it, the activity closes.</summary>
        public override void OnBackPressed()
        {
            if (Platform == null || !Platform.SendBackButtonPressed())
                base.OnBackPressed();
        }
    }

    public class Platform
    {
        readonly List<object> dialogos = new List<object>();
        readonly Looper looper;
        Page visible;

        internal Platform(Application application, Looper looper)
        {
            Application = application;
            this.looper = looper;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (p, a) => dialogos.Add(a));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (p, a) => dialogos.Add(a));
            MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (p, a) => dialogos.Add(a));
            looper.Idle += Refresh;
            looper.Post(Refresh);
        }

        public Application Application { get; }

        /// <summary>Pages that other libraries draw above the application (popups), bottom first.</summary>
        public Func<IEnumerable<Page>> OverlayPages { get; set; }

        /// <summary>Open dialogs (AlertArguments, ActionSheetArguments, PromptArguments), the newest last.</summary>
        public IReadOnlyList<object> Dialogs => dialogos;

        /// <summary>The page the person sees under any popup: the top modal page, else the current
        /// page of the main page (through NavigationPages).</summary>
        public Page VisiblePage => Hoja(Application.MainPage?.Navigation.ModalStack.LastOrDefault() ?? Application.MainPage);

        /// <summary>Answers the dialog: an alert with its Accept or Cancel text, an action sheet with
        /// one of its buttons (or Cancel/Destruction), a prompt with the typed text (its Cancel text
        /// cancels). Returns false when the answer does not fit the dialog.</summary>
        public bool Answer(object dialogo, string respuesta)
        {
            switch (dialogo)
            {
                case AlertArguments alerta:
                    if (Igual(respuesta, alerta.Accept))
                        alerta.SetResult(true);
                    else if (Igual(respuesta, alerta.Cancel))
                        alerta.SetResult(false);
                    else
                        return false;
                    break;
                case ActionSheetArguments hoja:
                    var boton = (hoja.Buttons ?? Enumerable.Empty<string>()).Concat(new[] { hoja.Cancel, hoja.Destruction })
                        .FirstOrDefault(b => Igual(respuesta, b));
                    if (boton == null)
                        return false;
                    hoja.SetResult(boton);
                    break;
                case PromptArguments pregunta:
                    pregunta.SetResult(Igual(respuesta, pregunta.Cancel) ? null : respuesta);
                    break;
                default:
                    return false;
            }
            dialogos.Remove(dialogo);
            return true;
        }

        internal void Detach()
        {
            looper.Idle -= Refresh;
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
            MessagingCenter.Unsubscribe<Page, PromptArguments>(this, Page.PromptSignalName);
        }

        internal bool SendBackButtonPressed()
        {
            var modal = Application.MainPage?.Navigation.ModalStack.LastOrDefault();
            if (modal != null)
            {
                if (!modal.SendBackButtonPressed())
                    Application.MainPage.Navigation.PopModalAsync();
                return true;
            }
            return Application.MainPage?.SendBackButtonPressed() ?? false;
        }

        /// <summary>After each burst of UI work: enables every page on screen (so pending alerts come
        /// out) and sends Disappearing/Appearing when the visible page has changed.</summary>
        void Refresh()
        {
            var paginas = new List<Page>();
            if (Application.MainPage != null)
            {
                Recoger(Application.MainPage, paginas);
                foreach (var modal in Application.MainPage.Navigation.ModalStack)
                    Recoger(modal, paginas);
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

        static void Recoger(Page pagina, List<Page> paginas)
        {
            paginas.Add(pagina);
            if (pagina is NavigationPage navegacion)
                foreach (var p in navegacion.Navigation.NavigationStack)
                    Recoger(p, paginas);
            else if (pagina is IPageContainer<Page> contenedor && contenedor.CurrentPage != null)
                Recoger(contenedor.CurrentPage, paginas);
        }

        static Page Hoja(Page pagina)
        {
            while (pagina is IPageContainer<Page> contenedor && contenedor.CurrentPage != null && contenedor.CurrentPage != pagina)
                pagina = contenedor.CurrentPage;
            return pagina;
        }

        static bool Igual(string a, string b) =>
            b != null && string.Equals(a?.Trim(), b.Trim(), StringComparison.CurrentCultureIgnoreCase);
    }
}

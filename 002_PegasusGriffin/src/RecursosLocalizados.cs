/*
 * Looks up localized strings from a resource set bound to a culture, and keeps that culture in
 * step with language messages. Construction sets the process-wide default thread cultures and the
 * Recursos.Language culture, then subscribes to the "Idioma" message. Each message switches the
 * culture, updates the current language, persists the choice and raises PropertyChanged so bound
 * strings reload.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Resources;
using Xamarin.Forms;

namespace Pegasus.Griffin
{
    public class RecursosLocalizados : INotifyPropertyChanged
    {


        private readonly ResourceManager ResourceManager;
        public CultureInfo CurrentCultureInfo;

        public string this[string key]
        {
            get
            {
                // Reads with CurrentCultureInfo, so each lookup reflects the latest culture
                // message. ResourceManager returns null for an unknown key.
                return ResourceManager.GetString(key, CurrentCultureInfo);
            }
        }

        /// <summary>
        /// Chains to the CultureInfo constructor first, which runs before this body. When idioma is
        /// null it uses the current country's default language; only after that is IdiomaActual
        /// set.
        /// </summary>
        public RecursosLocalizados(Type recurso, Idioma idioma = null) : this(recurso, new CultureInfo(idioma == null ? ModGlobal.PaisActual.IdiomaDefecto.Cultura : idioma.Cultura))
        {
            ModGlobal.IdiomaActual = idioma ?? ModGlobal.PaisActual.IdiomaDefecto;
        }


        public RecursosLocalizados(Type recurso, CultureInfo cultura)
        {
            CurrentCultureInfo = cultura;

            ResourceManager = new ResourceManager(recurso);

            Recursos.Language.Culture = cultura;
            CultureInfo.DefaultThreadCurrentCulture = cultura;
            CultureInfo.DefaultThreadCurrentUICulture = cultura;

            MessagingCenter.Subscribe<object, string>(this, "Idioma", OnCultureChanged);
        }

        private async void OnCultureChanged(object s, string ccm)
        {
            CurrentCultureInfo = new CultureInfo(ccm);

            Recursos.Language.Culture = CurrentCultureInfo;
            CultureInfo.DefaultThreadCurrentCulture = CurrentCultureInfo;
            CultureInfo.DefaultThreadCurrentUICulture = CurrentCultureInfo;

            // If no available language has the received culture name, the previous IdiomaActual is
            // kept.
            ModGlobal.IdiomaActual = ModGlobal.IdiomasDisponibles.Where(x => x.Cultura == ccm).FirstOrDefault() ?? ModGlobal.IdiomaActual;

            VariablesPersistentes.EscribirString("Idioma", ccm);
            await VariablesPersistentes.GuardarCambios();

            // A null property name signals that every property changed, so bindings to the indexer
            // re-read all keys.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}

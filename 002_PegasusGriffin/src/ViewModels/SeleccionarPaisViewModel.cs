/*
 * Runs the country selection screen: it lists the countries available in ModGlobal and cycles a
 * prompt through three texts every 4.5 seconds. Choosing a country sets the current country, its
 * default language and a fresh set of localized resources in ModGlobal. It then stores the country
 * id and language culture and saves them in the background.
 */
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Recursos;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Pegasus.Griffin.ViewModels
{
    public class SeleccionarPaisViewModel : BaseViewModel
    {
        /// <summary>
        /// Prompt texts shown in turn by CambiarTextoPais, at indexes 0 to 2.
        /// </summary>
        private readonly string[] textos = new string[] { "Por favor, seleccione el país en el que desea registrarse como usuario Evteren", "Please select the country for the registration as Evteren user", "Vă rugăm să selectați țara în care doriți să vă înregistrați ca utilizator al aplicației Evteren" };
        public System.Collections.ObjectModel.ObservableCollection<PaisEVTEREN> Paises;
        private string _textoPais;
        public string TextoPais
        {
            get
            {
                return _textoPais;
            }
            set
            {
                _textoPais = value;
                OnPropertyChanged("TextoPais");
            }
        }

        private int index;
        private bool pararTimer;
        public override async Task<ViewModelMessage> InicializarDatos()
        {
            Paises = new System.Collections.ObjectModel.ObservableCollection<PaisEVTEREN>(ModGlobal.PaisesDisponibles);
            index = 0;
            TextoPais = textos[0];
            // Returning true keeps the timer running; it stops at the first tick after pararTimer
            // becomes true.
            Device.StartTimer(TimeSpan.FromSeconds(4.5), () =>
            {
                if (!pararTimer)
                {
                    CambiarTextoPais();
                    return true;
                }
                else
                {
                    return false;
                }
            });

            await Task.Delay(0);
            return ViewModelMessage.SuccessMessage();
        }

        public void SeleccionarPais(PaisEVTEREN pais)
        {
            pararTimer = false;
            ModGlobal.PaisActual = pais;
            ModGlobal.IdiomaActual = pais.IdiomaDefecto;
            // View models already built keep the Recursos they captured in their constructor.
            ModGlobal.RecursosIdioma = new RecursosLocalizados(typeof(Language), ModGlobal.IdiomaActual);

            VariablesPersistentes.EscribirString("PaisEVTEREN", pais.IdPais.ToString());
            VariablesPersistentes.EscribirString("Idioma", pais.IdiomaDefecto.Cultura);
            // Not awaited: the method returns before the save ends.
            Task.Run(async () => await VariablesPersistentes.GuardarCambios());
        }

        public void CambiarTextoPais()
        {
            // Cycles through 0, 1 and 2, then back to 0.
            index = index == 2 ? 0 : index + 1;
            TextoPais = textos[index];
        }
    }
}

/*
 * Supplies the tutorial menu with three upper-cased option labels read from the Language
 * resources; initialization has nothing to load and returns a success message at once.
 */
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Recursos;
using System.Threading.Tasks;

namespace Pegasus.Griffin.ViewModels.Menus
{
    public class TutorialViewModel : BaseViewModel
    {
        public string TutorialAhoraMayuscula => Language.Si.ToUpper();
        public string TutorialDespuesMayuscula => Language.Valoracion_Despues.ToUpper();
        public string TutorialNuncaMayuscula => Language.No.ToUpper();

        public override async Task<ViewModelMessage> InicializarDatos()
        {
            await Task.Delay(0);
            return ViewModelMessage.SuccessMessage();
        }
    }
}

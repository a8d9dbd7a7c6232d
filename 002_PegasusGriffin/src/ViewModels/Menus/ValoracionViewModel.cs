/*
 * Supplies the rating prompt with three upper-cased option labels and sends the user's choice to
 * the server. Initialization has nothing to load and succeeds at once; ActualizarValoracion is the
 * only call that reaches the network.
 */
using System;
using System.Threading.Tasks;
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Models.RequestModels;
using Pegasus.Griffin.Recursos;

namespace Pegasus.Griffin.ViewModels.Menus
{
    public class ValoracionViewModel : BaseViewModel
    {
        public string ValoracionAhoraMayuscula => Language.Valoracion_Ahora.ToUpper();
        public string ValoracionDespuesMayuscula => Language.Valoracion_Despues.ToUpper();
        public string ValoracionNuncaMayuscula => Language.Valoracion_Nunca.ToUpper();

        public override async Task<ViewModelMessage> InicializarDatos()
        {
            await Task.Delay(0);
            return ViewModelMessage.SuccessMessage();
        }

        /// <summary>
        /// The choice string is sent as given, without checks. The service response is wrapped so
        /// the caller can see whether the update succeeded.
        /// </summary>
        public async Task<ViewModelMessage> ActualizarValoracion(string valoracion)
        {
            var request = new ClientRatingRequest
            {
                Eleccion = valoracion,
                ProximaFecha = DateTime.Now.AddDays(30) //We will ask you later
            };
            var response = await ApiServices.ActualizarValoración(request);
            return new ViewModelMessage(response);
        }
    }
}

/*
 * Holds text fetched from the server. InicializarDatos has nothing to load and succeeds at once.
 * CargarFichero stores the fetched content in Fichero only on success and returns the response
 * either way.
 */
using System;
using Pegasus.Griffin.Models.ResponseModels;
using Pegasus.Griffin.Models;
using System.Threading.Tasks;

namespace Pegasus.Griffin.ViewModels
{
    public class DescargarFicheroViewModel: BaseViewModel
    {
        public string Fichero { get; set; }
        

        public override async Task<ViewModelMessage> InicializarDatos()
        {
            await Task.Delay(0);
            return ViewModelMessage.SuccessMessage(null);
        }

       public async Task<ViewModelMessage> CargarFichero(string nombreFichero)
        {
            ApiResponse<String> ficheroResponse = await ApiServices.ObtenerFicheroCargadores();

            if (ficheroResponse.Success)
            {
                Fichero = ficheroResponse.Data;
            }
            return new ViewModelMessage(ficheroResponse);
        }        
    }
}

/*
 * Lets the user pick a language from the list held in ModGlobal. InicializarDatos copies the
 * available languages and the current one from ModGlobal. ActualizarIdiomaCliente sends the
 * selected culture to the server and applies it locally through SetIdioma only when the server
 * reports success.
 */
using Plugin.PushNotification;
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Models.ResponseModels;
using Pegasus.Griffin.Recursos;
using Pegasus.Griffin.Views;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace Pegasus.Griffin.ViewModels
{
    public class IdiomaViewModel : BaseViewModel
    {

        public List<Idioma> IdiomasDisponibles { get; set; }
        public Idioma IdiomaSeleccionado { get; set; }

        public async override Task<ViewModelMessage> InicializarDatos()
        {
            IdiomasDisponibles = ModGlobal.IdiomasDisponibles;
            IdiomaSeleccionado = ModGlobal.IdiomaActual;

            await Task.Delay(0);

            return ViewModelMessage.SuccessMessage(null);
        }

        /// <summary>
        /// Returns void, so callers cannot await it. When the response is not successful, the local
        /// language stays as it was.
        /// </summary>
        public async void ActualizarIdiomaCliente()
        {
            ApiResponse r = await ApiServices.ActualizarIdiomaCliente(IdiomaSeleccionado.Cultura);
            if (r.Success)
            {//Cuando se actualiza en el servidor, actualizamos el idioma de forma local
                ActualizarIdioma();
            }
        }

        public void ActualizarIdioma()
        {//Actualizamos el idioma de forma local
            SetIdioma(IdiomaSeleccionado.Cultura);
        }

    }
}

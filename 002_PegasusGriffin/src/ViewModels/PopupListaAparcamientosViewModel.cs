/*
 * Holds the car park list shown in a popup. InicializarDatos loads nothing and only reports
 * success, while InicializarLista copies the given list into a new ObservableCollection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Pegasus.Griffin.ViewModels
{
    public class PopupListaAparcamientosViewModel : BaseViewModel
    {
        public ObservableCollection<AparcamientoSimplificado> Aparcamientos;

        public async override Task<Models.ViewModelMessage> InicializarDatos()
        {
            await Task.Delay(0);
            return Models.ViewModelMessage.SuccessMessage(null);
        }

        /// <summary>
        /// Replaces the collection instance rather than its contents.
        /// </summary>
        public void InicializarLista(List<AparcamientoSimplificado> aparcamientos)
        {
            Aparcamientos = new ObservableCollection<AparcamientoSimplificado>(aparcamientos);

        }
    }
}

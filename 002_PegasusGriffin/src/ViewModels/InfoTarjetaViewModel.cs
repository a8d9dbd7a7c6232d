/*
 * Formats a stored card for display: a masked number, the expiry date as month and full year, and
 * the plates assigned to the card. TarjetaActual must be set before any property is read.
 */
using Pegasus.Griffin.Models.ResponseModels;
using Pegasus.Griffin.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Pegasus.Griffin.ViewModels
{
    class InfoTarjetaViewModel : BaseViewModel
    {
        public Tarjeta TarjetaActual;

        public List<Matricula> MatriculasAsignadas { get { return TarjetaActual.Matriculas; } }

        public string NumeroTarjeta
        {
            // Only the stored Numero value is shown, after three masked groups.
            get { return $"**** **** **** {TarjetaActual.Numero}"; }
        }

        public string Caducidad
        {
            // Takes a MMYY string, so "0527" becomes "05/2027"; Caducidad needs at least two
            // characters.
            get { return $"{TarjetaActual.Caducidad.Substring(0, 2)}/20{TarjetaActual.Caducidad.Substring(2)}"; }
        }

        public override async Task<ViewModelMessage> InicializarDatos()
        {
            // There is nothing to load, and Task.Delay(0) returns an already completed task.
            await Task.Delay(0);
            return ViewModelMessage.SuccessMessage(null);
        }
    }
}

/*
 * Request to change a contract's start date. Each field is held in an ObjetoValidable that carries
 * its rules. The constructor attaches those rules and registers both wrappers in the inherited
 * propiedadesValidables list, and IsValid then queries each wrapper directly.
 */
using Pegasus.Griffin.Models;
using Pegasus.Griffin.ReglasValidacion;
using Newtonsoft.Json;
using System;

namespace Pegasus.Griffin.Models.RequestModels
{
    public class ActualizarFechaMultientradaRequest : APIRequest
    {
        [JsonProperty(PropertyName = "ClientsContractId")]
        public long ClientsContractId
        {
            get
            {
                return this._clientsContractId.Valor;
            }
            set
            {
                this._clientsContractId.Valor = value;
            }
        }

        [JsonProperty(PropertyName = "NewStartDate")]
        public DateTime FechaInicio
        {
            get
            {
                return this._fechaInicio.Valor;
            }
            set
            {
                this._fechaInicio.Valor = value;
            }
        }

        /// <summary>
        /// The properties read and write through these wrappers, so the wrappers must exist before
        /// the constructor assigns FechaInicio.
        /// </summary>
        private ObjetoValidable<long> _clientsContractId = new ObjetoValidable<long>();
        private ObjetoValidable<DateTime> _fechaInicio = new ObjetoValidable<DateTime>();

        public ActualizarFechaMultientradaRequest() : base()
        {
            _clientsContractId.Validaciones.Add(new LongMayorQue(0));
            propiedadesValidables.Add(_clientsContractId);

            // Defaults to the current time, so an unset date starts as now and not as
            // DateTime.MinValue.
            FechaInicio = DateTime.Now;
            _fechaInicio.Validaciones.Add(new FechaFutura(DateTime.Today));
            propiedadesValidables.Add(_fechaInicio);
        }

        public override bool IsValid()
        {
            // && short-circuits, so an invalid contract id skips the date check.
            return _clientsContractId.EsValido() && _fechaInicio.EsValido();
        }

    }
}

/*
 * Builds a request that carries a client contract id, a list of plate ids and a purchase date,
 * serialized by Newtonsoft under English JSON names. Each value lives in an ObjetoValidable
 * wrapper. The constructor attaches that wrapper's rules and registers it in the inherited
 * propiedadesValidables list. The public properties only read and write each wrapper's Valor.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Pegasus.Griffin
{
    public class ComprarSuplementosRequest : APIRequest
    {
        #region Variables
        private Pegasus.Griffin.ReglasValidacion.ObjetoValidable<long> _idContratoCliente = new Pegasus.Griffin.ReglasValidacion.ObjetoValidable<long>();
        private Pegasus.Griffin.ReglasValidacion.ObjetoValidable<List<long>> _matriculasIds = new Pegasus.Griffin.ReglasValidacion.ObjetoValidable<List<long>>();
        private Pegasus.Griffin.ReglasValidacion.ObjetoValidable<DateTime> _fechaCompra = new Pegasus.Griffin.ReglasValidacion.ObjetoValidable<DateTime>();
        #endregion
        
        [JsonProperty(PropertyName = "ClientsContractId")]
        public long IdContratoCliente
        {
            get { return _idContratoCliente.Valor; }
            set { _idContratoCliente.Valor = value; }
        }
        
        [JsonProperty(PropertyName = "ClientsPlateIds")]
        public List<long> MatriculasIds
        {
            get { return _matriculasIds.Valor; }
            set { _matriculasIds.Valor = value; }
        }
        
        [JsonProperty(PropertyName = "PurchaseDate")]
        public DateTime FechaCompra
        {
            get { return _fechaCompra.Valor; }
            set { _fechaCompra.Valor = value; }
        }
        
        /// <summary>
        /// Takes no arguments, so the three values keep whatever the wrappers start with until the
        /// caller sets them through the properties. The purchase date is registered with no rule
        /// attached.
        /// </summary>
        public ComprarSuplementosRequest()
        {
            _idContratoCliente.Validaciones.Add(new Pegasus.Griffin.ReglasValidacion.LongMayorQue(0));
            propiedadesValidables.Add(_idContratoCliente);
            
            _matriculasIds.Validaciones.Add(new Pegasus.Griffin.ReglasValidacion.ListaNoNulaNiVacia<long>());
            propiedadesValidables.Add(_matriculasIds);
            
            propiedadesValidables.Add(_fechaCompra);
        }
    }
}

/*
 * Builds a contract renewal request whose four values live in ObjetoValidable wrappers. The
 * constructor gives each wrapper a starting value and attaches its rules. It then registers the
 * wrapper in the base class's propiedadesValidables list, so the base type can check the request
 * as a whole before it is sent.
 */
using Newtonsoft.Json;
using System;

namespace Pegasus.Griffin
{
    public class RenovacionRequest : APIRequest
    {
        /// <summary>
        /// Each property only forwards to the Valor of its wrapper, so the value that is serialized
        /// is the same value the validation rules check.
        /// </summary>
        [JsonProperty(PropertyName = "Renovation")]
        public bool Renovacion { get { return _renovacion.Valor; } set {_renovacion.Valor = value; } }
        [JsonProperty(PropertyName = "ClientsContractId")]
        public long IdContrato { get { return _idContrato.Valor; } set { _idContrato.Valor = value; } }

        [JsonProperty(PropertyName = "OperationDateLocal")]
        public DateTime FechaOperacion { get { return _fechaOperacion.Valor; } set { _fechaOperacion.Valor = value; } }

        [JsonProperty(PropertyName = "OperationDateUTC")]
        public DateTime FechaOperacionUTC { get { return _fechaOperacionUTC.Valor; } set { _fechaOperacionUTC.Valor = value; } }

        #region Campos privados
        /// <summary>
        /// The field initializers run before the constructor body, so the property setters used
        /// there always find a wrapper in place.
        /// </summary>
        ReglasValidacion.ObjetoValidable<bool> _renovacion = new ReglasValidacion.ObjetoValidable<bool>();
        ReglasValidacion.ObjetoValidable<long> _idContrato = new ReglasValidacion.ObjetoValidable<long>();
        ReglasValidacion.ObjetoValidable<DateTime> _fechaOperacion = new ReglasValidacion.ObjetoValidable<DateTime>();
        ReglasValidacion.ObjetoValidable<DateTime> _fechaOperacionUTC = new ReglasValidacion.ObjetoValidable<DateTime>();
        #endregion
        public RenovacionRequest():base()
        {
            // The renewal flag is registered with no rules, so any true or false value passes.
            Renovacion = false;
            propiedadesValidables.Add(_renovacion);
            // -1 sits below the 0 given to the LongMayorQue rule, so the caller has to set a real
            // contract id.
            IdContrato = -1;
            _idContrato.Validaciones.Add(new ReglasValidacion.LongMayorQue(0));
            propiedadesValidables.Add(_idContrato);
            FechaOperacion = new DateTime();
            // Both dates start at new DateTime(), the same value handed to FechaInicializada, so
            // they count as unset until the caller assigns them.
            _fechaOperacion.Validaciones.Add(new ReglasValidacion.FechaInicializada(new DateTime()));
            propiedadesValidables.Add(_fechaOperacion);
            FechaOperacionUTC = new DateTime();
            _fechaOperacionUTC.Validaciones.Add(new ReglasValidacion.FechaInicializada(new DateTime()));
            propiedadesValidables.Add(_fechaOperacionUTC);
        }

    }
}

/*
 * Builds a payment request from a type id, the plate ids it covers, a start date, a purchase date
 * and an auto-renovation flag. Each value sits in an ObjetoValidable wrapper registered in the
 * inherited propiedadesValidables list. The constructor fills defaults and attaches rules. IsValid
 * overrides the base check so the start-date rule can be waived through the Abono flag.
 * FechaInicioValida lets a caller test that one rule alone.
 */
using Pegasus.Griffin.ReglasValidacion;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Pegasus.Griffin
{
    public class PagoRequest : APIRequest
    {
        #region Variables
        private Pegasus.Griffin.ReglasValidacion.ObjetoValidable<long> _tipoId = new Pegasus.Griffin.ReglasValidacion.ObjetoValidable<long>();
        private Pegasus.Griffin.ReglasValidacion.ObjetoValidable<List<long>> _idsMatriculas = new Pegasus.Griffin.ReglasValidacion.ObjetoValidable<List<long>>();
        private Pegasus.Griffin.ReglasValidacion.ObjetoValidable<DateTime> _fechaInicio = new Pegasus.Griffin.ReglasValidacion.ObjetoValidable<DateTime>();
        private Pegasus.Griffin.ReglasValidacion.ObjetoValidable<DateTime> _fechaCompra = new Pegasus.Griffin.ReglasValidacion.ObjetoValidable<DateTime>();
        private Pegasus.Griffin.ReglasValidacion.ObjetoValidable<bool> _renovacion = new Pegasus.Griffin.ReglasValidacion.ObjetoValidable<bool>();
        #endregion

        #region Propiedades
        [JsonProperty(PropertyName = "TypeId")]
        public long TipoId
        {
            get { return _tipoId.Valor; }
            set { _tipoId.Valor = value; }
        }

        [JsonProperty(PropertyName = "ClientsPlateIds")]
        public List<long> IdsMatriculas
        {
            get { return _idsMatriculas.Valor; }
            set { _idsMatriculas.Valor = value; }
        }

        [JsonProperty(PropertyName = "StartDate")]
        public DateTime FechaInicio
        {
            get { return _fechaInicio.Valor; }
            set { _fechaInicio.Valor = value; }
        }

        [JsonProperty(PropertyName = "PurchaseDate")]
        public DateTime FechaCompra
        {
            get { return _fechaCompra.Valor; }
            set { _fechaCompra.Valor = value; }
        }

        /// <summary>
        /// Abono is not serialized and has no wrapper. Its only effect is in IsValid, where true
        /// lets a failing start date pass.
        /// </summary>
        [JsonIgnore]
        public bool Abono { get; set; }

        [JsonProperty(PropertyName = "AutoRenovation")]
        public bool Renovacion
        {
            get { return _renovacion.Valor; }
            set { _renovacion.Valor = value; }
        }
        #endregion
        
        public PagoRequest(long tipoId = 0)
        {
            TipoId = tipoId;
            _tipoId.Validaciones.Add(new Pegasus.Griffin.ReglasValidacion.LongMayorQue(0));
            propiedadesValidables.Add(_tipoId);

            _idsMatriculas.Validaciones.Add(new ListaNoNula<long>());
            _idsMatriculas.Validaciones.Add(new ListDeLongsMayoresQueZero());
            propiedadesValidables.Add(_idsMatriculas);

            // The day passed to FechaFutura is read once, here at construction, and is the same
            // value the start date defaults to.
            FechaInicio = DateTime.Today;
            _fechaInicio.Validaciones.Add(new Pegasus.Griffin.ReglasValidacion.FechaFutura(DateTime.Today));
            propiedadesValidables.Add(_fechaInicio);

            // The purchase date and the renovation flag are registered with no rules attached.
            FechaCompra = DateTime.Now;
            propiedadesValidables.Add(_fechaCompra);

            Renovacion = false;
            propiedadesValidables.Add(_renovacion);
        }

        public bool FechaInicioValida()
        {
            return _fechaInicio.EsValido();
        }

        /// <summary>
        /// All five wrappers are checked, except that the start date counts only while Abono is
        /// false. For example, with Abono true, a start date that fails FechaFutura does not block
        /// the result as long as the other checks pass.
        /// </summary>
        public override bool IsValid()
        {
            return _tipoId.EsValido() && _idsMatriculas.EsValido()
                && (_fechaInicio.EsValido() || Abono) && _fechaCompra.EsValido()
                && _renovacion.EsValido();
        }
    }
}

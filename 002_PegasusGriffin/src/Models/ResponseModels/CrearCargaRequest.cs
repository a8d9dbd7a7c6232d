/*
 * Request to start a charge on a device for a plate. Both ids live inside ObjetoValidable wrappers
 * so IsValid can check them.
 */
using Newtonsoft.Json;
using Pegasus.Griffin.ReglasValidacion;
using System;

namespace Pegasus.Griffin.Models.ResponseModels
{
    public class CrearCargaRequest : APIRequest
    {
        /// <summary>
        /// Reads and writes go through the wrapper, so deserialized values and validation see the
        /// same field.
        /// </summary>
        [JsonProperty(PropertyName = "DeviceId")]
        public int IdDispositivo { get { return _idDispositivo.Valor; } set { _idDispositivo.Valor = value; } }

        [JsonProperty(PropertyName = "ClientsPlateId")]
        public Int64 MatriculaId { get { return _matriculaId.Valor; } set { _matriculaId.Valor = value; } }



        private ObjetoValidable<int> _idDispositivo = new ObjetoValidable<int>();

        private ObjetoValidable<Int64> _matriculaId = new ObjetoValidable<Int64>();

        /// <summary>
        /// Both ids start at 0 and must be above 0, so a new request fails IsValid until both are
        /// set. Each wrapper is also added to propiedadesValidables.
        /// </summary>
        public CrearCargaRequest()
        {
            _idDispositivo.Valor = 0;
            _idDispositivo.Validaciones.Add(new EnteroMayorQue(0));
            propiedadesValidables.Add(_idDispositivo);

            _matriculaId.Valor = 0;
            _matriculaId.Validaciones.Add(new LongMayorQue(0));
            propiedadesValidables.Add(_matriculaId);

        }

        public override bool IsValid()
        {
            return _matriculaId.EsValido() && _idDispositivo.EsValido();
        }
    }
}

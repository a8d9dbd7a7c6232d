/*
 * Request to stop the charge named by IdCarga, which is stored inside a validable wrapper.
 */
using Newtonsoft.Json;
using Pegasus.Griffin.ReglasValidacion;

namespace Pegasus.Griffin.Models.ResponseModels
{
    public class PararCargaRequest : APIRequest
    {
        [JsonProperty(PropertyName = "ChargeId")]
        public int IdCarga { get { return _idCarga.Valor; } set { _idCarga.Valor = value; } }

        private ObjetoValidable<int> _idCarga = new ObjetoValidable<int>();

        /// <summary>
        /// The id starts at 0 and must exceed 0, so IsValid stays false until a real id is set.
        /// </summary>
        public PararCargaRequest()
        {
            _idCarga.Valor = 0;
            _idCarga.Validaciones.Add(new EnteroMayorQue(0));
            propiedadesValidables.Add(_idCarga);
        }

        public override bool IsValid()
        {
            return _idCarga.EsValido();
        }
    }
}

/*
 * Builds a parking meter extension request from the inherited purchase fields plus the last
 * transit id. That id starts at -1, below the 0 bound given to its LongMayorQue rule, and is also
 * registered in the shared validation list.
 */
using Newtonsoft.Json;
using Pegasus.Griffin.ReglasValidacion;

namespace Pegasus.Griffin
{
    public class AmpliarParquimetroRequest : ComprarParquimetroRequest
    {
        ObjetoValidable<long> _ultimoTransito = new ObjetoValidable<long>();
        [JsonProperty(PropertyName = "LastTransitId")]
        public long UltimoTransitoId
        {
            get
            {
                return _ultimoTransito.Valor;
            }
            set
            {
                _ultimoTransito.Valor = value;
            }
        }

        public AmpliarParquimetroRequest() : base()
        {
            _ultimoTransito.Valor = -1;
            _ultimoTransito.Validaciones.Add(new LongMayorQue(0));
            propiedadesValidables.Add(_ultimoTransito);
        }

        /// <summary>
        /// This method hides the inherited IsValid rather than overriding it. It runs only when
        /// called through an AmpliarParquimetroRequest reference. Through a base-typed reference,
        /// the inherited IsValid runs without the transit check.
        /// </summary>
        public new bool IsValid()
        {
            return base.IsValid() && _ultimoTransito.EsValido();
        }
    }
}

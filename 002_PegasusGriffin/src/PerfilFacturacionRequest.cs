/*
 * Builds a billing-profile request holding a name, a document identifier, an address, a postal
 * code, the city, province and country ids, and a trade register number. Every value is kept as
 * text in an ObjetoValidable<string> wrapper registered in the inherited propiedadesValidables
 * list. The three location ids are exposed as int properties that convert to and from that text.
 * GetFirstErrorCode walks the fields in a fixed order and returns a message for the first one that
 * fails.
 */
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Models.ResponseModels;
using Pegasus.Griffin.Recursos;
using Newtonsoft.Json;

namespace Pegasus.Griffin
{
    public class PerfilFacturacionRequest : APIRequest
    {
        private Pegasus.Griffin.ReglasValidacion.ObjetoValidable<string> _nombreFacturacion = new Pegasus.Griffin.ReglasValidacion.ObjetoValidable<string>();
        private Pegasus.Griffin.ReglasValidacion.ObjetoValidable<string> _nifFacturacion = new Pegasus.Griffin.ReglasValidacion.ObjetoValidable<string>();
        private Pegasus.Griffin.ReglasValidacion.ObjetoValidable<string> _direccion = new Pegasus.Griffin.ReglasValidacion.ObjetoValidable<string>();
        private Pegasus.Griffin.ReglasValidacion.ObjetoValidable<string> _cp = new Pegasus.Griffin.ReglasValidacion.ObjetoValidable<string>();
        private Pegasus.Griffin.ReglasValidacion.ObjetoValidable<string> _ciudad = new Pegasus.Griffin.ReglasValidacion.ObjetoValidable<string>();
        private Pegasus.Griffin.ReglasValidacion.ObjetoValidable<string> _provincia = new Pegasus.Griffin.ReglasValidacion.ObjetoValidable<string>();
        private Pegasus.Griffin.ReglasValidacion.ObjetoValidable<string> _pais = new Pegasus.Griffin.ReglasValidacion.ObjetoValidable<string>();
        private Pegasus.Griffin.ReglasValidacion.ObjetoValidable<string> _tradeRegisterNumber = new Pegasus.Griffin.ReglasValidacion.ObjetoValidable<string>();

        [JsonProperty(PropertyName = "Name")]
        public string NombreFacturacion
        {
            get { return _nombreFacturacion.Valor; }
            set { _nombreFacturacion.Valor = value; }
        }

        [JsonProperty(PropertyName = "DocumentIdentifier")]
        public string NIFFacturacion
        {
            get { return _nifFacturacion.Valor; }
            set { _nifFacturacion.Valor = value; }
        }

        [JsonProperty(PropertyName = "Address")]
        public string Direccion
        {
            get { return _direccion.Valor; }
            set { _direccion.Valor = value; }
        }

        [JsonProperty(PropertyName = "PostalCode")]
        public string Cp
        {
            get { return _cp.Valor; }
            set { _cp.Valor = value; }
        }

        /// <summary>
        /// The id is stored as decimal text so the string rules CampoNoNulo and EnteroMayorQueZero
        /// apply to it. For example, 28 is stored as "28" and read back by int.Parse as 28.
        /// Province and country follow the same pattern.
        /// </summary>
        [JsonProperty(PropertyName = "CityId")]
        public int Ciudad
        {
            get { return int.Parse(_ciudad.Valor); }
            set { _ciudad.Valor = value.ToString(); }
        }

        [JsonProperty(PropertyName = "ProvinceId")]
        public int Provincia
        {
            get { return int.Parse(_provincia.Valor); }
            set { _provincia.Valor = value.ToString(); }
        }

        [JsonProperty(PropertyName = "CountryId")]
        public int Pais
        {
            get { return int.Parse(_pais.Valor); }
            set { _pais.Valor = value.ToString(); }
        }

        /// <summary>
        /// This property has no JsonProperty attribute, so Newtonsoft writes it under its own name,
        /// TradeRegisterNumber.
        /// </summary>
        public string TradeRegisterNumber
        {
            get { return _tradeRegisterNumber.Valor; }
            set { _tradeRegisterNumber.Valor = value; }
        }

        /// <summary>
        /// Every argument has a default, so a request can be built empty and filled through the
        /// properties. ciudad and provincia default to 0 and pais to 724, which the setters store
        /// as the texts "0" and "724".
        /// </summary>
        public PerfilFacturacionRequest(
            string nombreFacturacion = "",
            string nifFacturacion = "",
            string direccion = "",
            string cp = "",
            int ciudad = 0,
            int provincia = 0,
            int pais = 724)
        {
            NombreFacturacion = nombreFacturacion;
            _nombreFacturacion.Validaciones.Add(new Pegasus.Griffin.ReglasValidacion.CampoNoNulo());
            propiedadesValidables.Add(_nombreFacturacion);

            NIFFacturacion = nifFacturacion;
            _nifFacturacion.Validaciones.Add(new Pegasus.Griffin.ReglasValidacion.CampoNoNulo());
            // The document identifier is the only field here with a length rule, LongitudMax(20),
            // on top of CampoNoNulo.
            _nifFacturacion.Validaciones.Add(new Pegasus.Griffin.ReglasValidacion.LongitudMax(20));
            propiedadesValidables.Add(_nifFacturacion);

            Direccion = direccion;
            _direccion.Validaciones.Add(new Pegasus.Griffin.ReglasValidacion.CampoNoNulo());
            propiedadesValidables.Add(_direccion);

            Cp = cp;
            _cp.Validaciones.Add(new Pegasus.Griffin.ReglasValidacion.CampoNoNulo());
            propiedadesValidables.Add(_cp);

            Ciudad = ciudad;
            _ciudad.Validaciones.Add(new Pegasus.Griffin.ReglasValidacion.CampoNoNulo());
            _ciudad.Validaciones.Add(new Pegasus.Griffin.ReglasValidacion.EnteroMayorQueZero());
            propiedadesValidables.Add(_ciudad);

            Provincia = provincia;
            _provincia.Validaciones.Add(new Pegasus.Griffin.ReglasValidacion.CampoNoNulo());
            _provincia.Validaciones.Add(new Pegasus.Griffin.ReglasValidacion.EnteroMayorQueZero());
            propiedadesValidables.Add(_provincia);

            Pais = pais;
            _pais.Validaciones.Add(new Pegasus.Griffin.ReglasValidacion.CampoNoNulo());
            _pais.Validaciones.Add(new Pegasus.Griffin.ReglasValidacion.EnteroMayorQueZero());
            propiedadesValidables.Add(_pais);

            // Set to null and registered without any rules; GetFirstErrorCode never looks at it.
            TradeRegisterNumber = null;
            propiedadesValidables.Add(_tradeRegisterNumber);
        }

        /// <summary>
        /// Reports only the first failure, in the order name, document identifier, address, postal
        /// code, then location. City, province and country share one message,
        /// ERROR_FaltaLocalizacion, so the caller cannot tell which of the three failed. Every
        /// branch returns an error message: the specific branches use FIELD_INCORRECT, and when all
        /// fields pass it returns the generic ERROR_Campos with FIELD_EMPTY.
        /// </summary>
        public ViewModelMessage GetFirstErrorCode()
        {
            if(!_nombreFacturacion.EsValido())
            {
                return ViewModelMessage.ErrorMessage(Language.ERROR_FaltaNombre, ResponseResults.FIELD_INCORRECT);
            }
            else if (!_nifFacturacion.EsValido())
            {
                return ViewModelMessage.ErrorMessage(Language.ERROR_FaltaNif, ResponseResults.FIELD_INCORRECT);
            }
            else if (!_direccion.EsValido())
            {
                return ViewModelMessage.ErrorMessage(Language.ERROR_FaltaDireccion, ResponseResults.FIELD_INCORRECT);
            }
            else if (!_cp.EsValido())
            {
                return ViewModelMessage.ErrorMessage(Language.ERROR_FaltaCodigoPostal, ResponseResults.FIELD_INCORRECT);
            }
            else if (!_ciudad.EsValido() || !_provincia.EsValido() || !_pais.EsValido())
            {
                return ViewModelMessage.ErrorMessage(Language.ERROR_FaltaLocalizacion, ResponseResults.FIELD_INCORRECT);
            }
            else
            {
                return ViewModelMessage.ErrorMessage(Language.ERROR_Campos, ResponseResults.FIELD_EMPTY);
            }
        }
    }
}

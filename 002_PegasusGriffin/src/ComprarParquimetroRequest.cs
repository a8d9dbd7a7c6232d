/*
 * Builds a parking meter purchase request with four validated fields, each given its rule in the
 * constructor and registered with the base list. Meter and contract ids are held as strings but
 * exposed as ints, and the end time is kept to whole minutes. The end-time rule counts only for
 * requests flagged Azul. IsValidCode reports the same four checks as a sum of bit flags instead of
 * a single boolean.
 */
using Newtonsoft.Json;
using Pegasus.Griffin.ReglasValidacion;
using System;

namespace Pegasus.Griffin
{
    public class ComprarParquimetroRequest : APIRequest
    {

        /// <summary>
        /// Held as a string: the getter int.Parses it on each read, and the setter stores
        /// value.ToString(). The same holds for the contract id below.
        /// </summary>
        ObjetoValidable<string> _idParquimetro = new ObjetoValidable<string>();

        [JsonProperty(PropertyName = "ParkingMeterId")]
        public int IdParquimetro
        {
            get
            {
                return int.Parse(_idParquimetro.Valor);
            }
            set
            {
                _idParquimetro.Valor = value.ToString();
            }
        }

        ObjetoValidable<string> _idContrato = new ObjetoValidable<string>();

        [JsonProperty(PropertyName = "ContractId")]
        public int IdContrato
        {
            get
            {
                return int.Parse(_idContrato.Valor);
            }
            set
            {
                _idContrato.Valor = value.ToString();
            }
        }

        ObjetoValidable<DateTime> _fechaFin = new ObjetoValidable<DateTime>();
        [JsonProperty(PropertyName = "EndTime")]
        public DateTime FechaFin
        {
            get
            {
                return _fechaFin.Valor;
            }
            set
            {
                // Drops seconds and fractions, so 10:42:37.5 becomes 10:42:00. The rebuilt
                // DateTime has Kind Unspecified whatever the input's Kind was.
                _fechaFin.Valor = new DateTime(value.Year, value.Month, value.Day, value.Hour, value.Minute, 0);
            }
        }

        ObjetoValidable<long> _matriculaId = new ObjetoValidable<long>();
        [JsonProperty(PropertyName = "ClientsPlateId")]
        public long MatriculaId
        {
            get
            {
                return _matriculaId.Valor;
            }
            set
            {
                _matriculaId.Valor = value;
            }
        }

        /// <summary>
        /// Not serialized. It decides whether the end-time rule applies in IsValid and IsValidCode.
        /// </summary>
        [JsonIgnore]
        public bool Azul { get; set; }



        public ComprarParquimetroRequest() : base()
        {
            _idParquimetro.Valor = "0";
            _idParquimetro.Validaciones.Add(new EnteroMayorQueZero());
            propiedadesValidables.Add(_idParquimetro);

            _idContrato.Valor = "0";
            _idContrato.Validaciones.Add(new EnteroMayorQueZero());
            propiedadesValidables.Add(_idContrato);

            _fechaFin.Valor = DateTime.Now;
            // The reference time is taken once, 15 minutes after construction, and does not move
            // as the request ages.
            _fechaFin.Validaciones.Add(new FechaFutura(DateTime.Now.AddMinutes(15)));
            propiedadesValidables.Add(_fechaFin);

            _matriculaId.Valor = 0;
            _matriculaId.Validaciones.Add(new LongMayorQue(0));
            propiedadesValidables.Add(_matriculaId);
        }


        public override bool IsValid()
        {
            Console.Write(_fechaFin.ToString());
            // Each rule is evaluated separately into its own variable, so all four run before the
            // results are combined.
            var res1 = _idParquimetro.EsValido();
            var res2 = _idContrato.EsValido();
            // The end time matters only when Azul is true. Otherwise res3 is true whatever the
            // date.
            var res3 = _fechaFin.EsValido() || !Azul;
            var res4 = _matriculaId.EsValido();

            return res1 && res2 && res3 && res4;

        }

        public bool FechaFinValida()
        {
            return  _fechaFin.EsValido();
        }

        public bool MatriculaValida()
        {
            return _matriculaId.EsValido();
        }

        public long IsValidCode()
        {
            // 8 --> Error en la matrícula
            // 4 --> Fecha no válida en azul
            // 2 --> Error en el contrato
            // 1 --> Error en el parquimetro
            // 0 --> OK

            long toRet = 0;

            // The flags add up as distinct bits: an invalid meter and an invalid plate give 1 + 8
            // = 9. Plain assignment works here because toRet is still 0.
            if (!_idParquimetro.EsValido())
                toRet = 1;

            if (!_idContrato.EsValido())
                toRet += 2;

            if (!_fechaFin.EsValido() && Azul)
                toRet += 4;

            if (!_matriculaId.EsValido())
                toRet += 8;


            return toRet;
        }
    }
}

/*
 * Builds a fine cancellation request with a fine id and a payment time. Each is wrapped in a
 * validated field and registered in the base list, so the inherited IsValid checks both through
 * their rules.
 */
using Newtonsoft.Json;
using Pegasus.Griffin.ReglasValidacion;
using System;

namespace Pegasus.Griffin
{
    public class AnularMultaRequest : APIRequest
    {
        ObjetoValidable<long> _idMulta = new ObjetoValidable<long>();
        [JsonProperty(PropertyName = "FineId")]
        public long IdMulta
        {
            get
            {
                return _idMulta.Valor;
            }
            set
            {
                _idMulta.Valor = value;
            }
        }
        ObjetoValidable<DateTime> _fechaPago = new ObjetoValidable<DateTime>();
        [JsonProperty(PropertyName = "PaymentTime")]
        public DateTime FechaPago
        {
            get
            {
                return _fechaPago.Valor;
            }
            set
            {
                _fechaPago.Valor = value;
            }
        }

        public AnularMultaRequest()
        {
            // Defaults to 0, the same value passed as the bound of its LongMayorQue rule.
            _idMulta.Valor = 0;
            _idMulta.Validaciones.Add(new LongMayorQue(0));
            propiedadesValidables.Add(_idMulta);

            // Defaults to the default DateTime value, which is also the value handed to
            // FechaInicializada. The rule therefore compares against that same default.
            _fechaPago.Valor = new DateTime();
            _fechaPago.Validaciones.Add(new FechaInicializada(new DateTime()));
            propiedadesValidables.Add(_fechaPago);
        }
    }
}

/*
 * Builds a card payment request. Number, CVV, expiry and holder are each held in an
 * ObjetoValidable with its own rule and registered in the base class's propiedadesValidables list.
 * GetFirstErrorCode turns the first failing field, checked in a fixed order, into a localized
 * error message for the view model.
 */
using Newtonsoft.Json;
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Models.ResponseModels;
using Pegasus.Griffin.Recursos;
using Pegasus.Griffin.ReglasValidacion;
using System;

namespace Pegasus.Griffin
{
    public class TarjetaRequest : APIRequest
    {
        [JsonProperty(PropertyName = "CardNumber")]
        public string NumeroTarjeta { get { return _numeroTarjeta.Valor; } set { _numeroTarjeta.Valor = value; } }
        /// <summary>
        /// These two carry no JsonProperty names. The expiry goes out as "ExpDate" through
        /// FechaCaducidadFormato.
        /// </summary>
        public string CVV { get { return _cvv.Valor; } set { _cvv.Valor = value; } }
        public DateTime FechaCaducidad { get { return _fechaCaducidad.Valor; } set { _fechaCaducidad.Valor = value; } }


        /// <summary>
        /// Formats the expiry as two-digit month and two-digit year. With the constructor defaults,
        /// month 1 and year 2000, this gives "0100".
        /// </summary>
        [JsonProperty(PropertyName = "ExpDate")]
        public string FechaCaducidadFormato { get { return FechaCaducidad.ToString("MMyy"); } }
        [JsonProperty(PropertyName = "Name")]
        public string Titular { get { return _titular.Valor; } set { _titular.Valor = value; } }


        #region Campos privados
        ObjetoValidable<string> _numeroTarjeta = new ObjetoValidable<string>();
        ObjetoValidable<string> _cvv = new ObjetoValidable<string>();
        ObjetoValidable<DateTime> _fechaCaducidad = new ObjetoValidable<DateTime>();

        ObjetoValidable<string> _titular = new ObjetoValidable<string>();

        #endregion


        /// <summary>
        /// month and year build the first day of that month; a month outside 1 to 12 makes the
        /// DateTime constructor throw ArgumentOutOfRangeException.
        /// </summary>
        public TarjetaRequest(string numeroTarjeta = "", string cvv = "", int month = 1, int year = 2000, string titular = "")
        {
            NumeroTarjeta = numeroTarjeta;
            _numeroTarjeta.Validaciones.Add(new CampoNoNulo());
            propiedadesValidables.Add(_numeroTarjeta);

            CVV = cvv;
            _cvv.Validaciones.Add(new CampoNoNulo());
            propiedadesValidables.Add(_cvv);

            FechaCaducidad = new DateTime(year, month, 1);
            // DateTime.Now is read once, when the request is built, not each time the rule is
            // checked.
            _fechaCaducidad.Validaciones.Add(new FechaFutura(DateTime.Now));
            propiedadesValidables.Add(_fechaCaducidad);

            Titular = titular;
            _titular.Validaciones.Add(new CampoNoNulo());
            propiedadesValidables.Add(_titular);


        }

        /// <summary>
        /// Fields are checked in the order number, CVV, expiry, holder, and only the first failure
        /// is reported.
        /// </summary>
        public ViewModelMessage GetFirstErrorCode()
        {
            if (!_numeroTarjeta.EsValido())
                return ViewModelMessage.ErrorMessage(Language.ERROR_FaltaTarjeta, ResponseResults.FIELD_INCORRECT);
            else if (!_cvv.EsValido())
                return ViewModelMessage.ErrorMessage(Language.ERROR_FaltaCvv, ResponseResults.FIELD_INCORRECT);
            else if (!_fechaCaducidad.EsValido())
                return ViewModelMessage.ErrorMessage(Language.ERROR_FaltaCaducidad, ResponseResults.FIELD_INCORRECT);
            else if (!_titular.EsValido())
                return ViewModelMessage.ErrorMessage(Language.ERROR_FaltaNombre, ResponseResults.FIELD_INCORRECT);

            // Reached when all four fields pass. The result is still an error message, the generic
            // ERROR_Campos with FIELD_EMPTY.
            return ViewModelMessage.ErrorMessage(Language.ERROR_Campos, ResponseResults.FIELD_EMPTY);

        }
    }
}

/*
 * Carries a new and an old password for a password change, serialized as NewPassword and
 * OldPassword. Each password is stored in an ObjetoValidable wrapper, which the constructor fills,
 * gives rules and registers in the inherited propiedadesValidables list.
 */
using Newtonsoft.Json;

namespace Pegasus.Griffin
{
    public class ContrasenaRequest : APIRequest
    {
        private Pegasus.Griffin.ReglasValidacion.ObjetoValidable<string> _contrasenaNueva = new Pegasus.Griffin.ReglasValidacion.ObjetoValidable<string>();
        private Pegasus.Griffin.ReglasValidacion.ObjetoValidable<string> _contrasenaAntigua = new Pegasus.Griffin.ReglasValidacion.ObjetoValidable<string>();

        [JsonProperty(PropertyName = "NewPassword")]
        public string ContrasenaNueva
        {
            get { return _contrasenaNueva.Valor; }
            set { _contrasenaNueva.Valor = value; }
        }

        [JsonProperty(PropertyName = "OldPassword")]
        public string ContrasenaAntigua
        {
            get { return _contrasenaAntigua.Valor; }
            set { _contrasenaAntigua.Valor = value; }
        }

        /// <summary>
        /// Both arguments default to an empty string. The new password gets CampoNoNulo and
        /// ContrasenaSegura, while the old one gets only CampoNoNulo, so no strength rule ever
        /// applies to the old password.
        /// </summary>
        public ContrasenaRequest(string contrasenaNueva = "", string contrasenaAntigua = "")
        {
            ContrasenaNueva = contrasenaNueva;
            _contrasenaNueva.Validaciones.Add(new Pegasus.Griffin.ReglasValidacion.CampoNoNulo());
            _contrasenaNueva.Validaciones.Add(new Pegasus.Griffin.ReglasValidacion.ContrasenaSegura());
            propiedadesValidables.Add(_contrasenaNueva);

            ContrasenaAntigua = contrasenaAntigua;
            _contrasenaAntigua.Validaciones.Add(new Pegasus.Griffin.ReglasValidacion.CampoNoNulo());
            propiedadesValidables.Add(_contrasenaAntigua);  
        }
    }
}

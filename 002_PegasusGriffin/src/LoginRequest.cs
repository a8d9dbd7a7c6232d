/*
 * Builds a login request from an email and a password. It also adds the platform from
 * Utils.ObtenerPlataforma and a push token read from VariablesPersistentes under the key
 * TokenPush. Every field sits in an ObjetoValidable wrapper registered in the inherited
 * propiedadesValidables list. IsValid overrides the base check with its own subset of fields.
 * GetFirstErrorCode maps a failure to a user message and tells an email problem apart from any
 * other.
 */
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Models.ResponseModels;
using Pegasus.Griffin.Recursos;
using Pegasus.Griffin.ReglasValidacion;
using Newtonsoft.Json;

namespace Pegasus.Griffin
{
    public class LoginRequest : APIRequest
    {
        private Pegasus.Griffin.ReglasValidacion.ObjetoValidable<string> _correo = new Pegasus.Griffin.ReglasValidacion.ObjetoValidable<string>();
        private Pegasus.Griffin.ReglasValidacion.ObjetoValidable<string> _contrasena = new Pegasus.Griffin.ReglasValidacion.ObjetoValidable<string>();
        private Pegasus.Griffin.ReglasValidacion.ObjetoValidable<string> _plataforma = new Pegasus.Griffin.ReglasValidacion.ObjetoValidable<string>();
        private Pegasus.Griffin.ReglasValidacion.ObjetoValidable<string> _tokenPush = new Pegasus.Griffin.ReglasValidacion.ObjetoValidable<string>();

        [JsonProperty(PropertyName = "Login")]
        public string Correo
        {
            get { return _correo.Valor; }
            set { _correo.Valor = value; }
        }

        [JsonProperty(PropertyName = "Password")]
        public string Contrasena
        {
            get { return _contrasena.Valor; }
            set { _contrasena.Valor = value; }
        }

        [JsonProperty(PropertyName = "Platform")]
        public string Plataforma
        {
            get { return _plataforma.Valor; }
            set { _plataforma.Valor = value; }
        }

        [JsonProperty(PropertyName = "TokenPush")]
        public string TokenPush
        {
            get { return _tokenPush.Valor; }
            set { _tokenPush.Valor = value; }
        }

        public LoginRequest(string correo = "", string contrasena = "")
        {
            Correo = correo;
            _correo.Validaciones.Add(new Pegasus.Griffin.ReglasValidacion.CampoNoNulo());
            _correo.Validaciones.Add(new Pegasus.Griffin.ReglasValidacion.FormatoEmail());
            propiedadesValidables.Add(_correo);


            Contrasena = contrasena;
            _contrasena.Validaciones.Add(new Pegasus.Griffin.ReglasValidacion.CampoNoNulo());
            propiedadesValidables.Add(_contrasena);

            // Platform and push token are not constructor arguments; both are read here at
            // construction time.
            Plataforma = Utils.ObtenerPlataforma();
            _plataforma.Validaciones.Add(new Pegasus.Griffin.ReglasValidacion.CampoNoNulo());
            _plataforma.Validaciones.Add(new Pegasus.Griffin.ReglasValidacion.PlataformaValida());
            propiedadesValidables.Add(_plataforma);

            TokenPush = VariablesPersistentes.LeerString("TokenPush");
            _tokenPush.Validaciones.Add(new Pegasus.Griffin.ReglasValidacion.CampoNoNulo());
            propiedadesValidables.Add(_tokenPush);
        }

        /// <summary>
        /// Only email, password and platform decide the result; the push token does not, even
        /// though it has a CampoNoNulo rule. When the token fails its own check, it is re-read from
        /// persistent storage, so a token saved after construction is picked up on a later call.
        /// </summary>
        public override bool IsValid()
        {
            if (!_tokenPush.EsValido())
                TokenPush = VariablesPersistentes.LeerString("TokenPush");

            return _correo.EsValido() && _contrasena.EsValido() && _plataforma.EsValido();
        }

        /// <summary>
        /// Returns an error message in every branch, even when all fields pass. The result is
        /// ERROR_MailIncorrect when the email fails and the generic ERROR_Campos otherwise, both
        /// with FIELD_INCORRECT.
        /// </summary>
        public ViewModelMessage GetFirstErrorCode()
        {
            if (!_correo.EsValido())
            {
                return ViewModelMessage.ErrorMessage(Language.ERROR_MailIncorrect, ResponseResults.FIELD_INCORRECT);
            }
            else
            {
                return ViewModelMessage.ErrorMessage(Language.ERROR_Campos, ResponseResults.FIELD_INCORRECT);
            }
        }
    }
}

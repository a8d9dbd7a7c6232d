/*
 * Carries the data for a new account registration, keeping each field in an ObjetoValidable
 * wrapper and exposing it under a JSON name through Newtonsoft attributes. The parameterless
 * constructor seeds every field, attaches its rules and registers the wrapper in the inherited
 * propiedadesValidables list. Platform and culture are read once from Utils and ModGlobal at that
 * moment. Callers then fill in the properties, and GetFirstErrorCode reports the first failing
 * field, in a fixed order, as a localized message.
 */
using System;
using Newtonsoft.Json;
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Models.ResponseModels;
using Pegasus.Griffin.Recursos;
using Pegasus.Griffin.ReglasValidacion;

namespace Pegasus.Griffin
{
    public class RegistroRequest : APIRequest
    {
        private ObjetoValidable<string> _nombre = new ObjetoValidable<string>();
        private ObjetoValidable<string> _apellido = new ObjetoValidable<string>();
        private ObjetoValidable<string> _nif = new ObjetoValidable<string>();
        private ObjetoValidable<DateTime> _fechaNacimiento = new ObjetoValidable<DateTime>();
        private ObjetoValidable<string> _telefono = new ObjetoValidable<string>();
        private ObjetoValidable<string> _email = new ObjetoValidable<string>();
        /// <summary>
        /// The password sits in a wrapper like every other field and gets its own pair of rules in
        /// the constructor.
        /// </summary>
        private ObjetoValidable<string> _contrasena = new ObjetoValidable<string>();
        private ObjetoValidable<string> _plataforma = new ObjetoValidable<string>();
        private ObjetoValidable<string> _idioma = new ObjetoValidable<string>();
        private ObjetoValidable<string> _codigoPostal = new ObjetoValidable<string>();
        private ObjetoValidable<string> _ciudad = new ObjetoValidable<string>();
        private ObjetoValidable<string> _provincia = new ObjetoValidable<string>();
        private ObjetoValidable<string> _pais = new ObjetoValidable<string>();

        private ObjetoValidable<string> _idEstudiante = new ObjetoValidable<string>();
        private ObjetoValidable<Int32?> _universidad = new ObjetoValidable<int?>();

        [JsonProperty(PropertyName = "Name")]
        public String Nombre
        {
            get => _nombre.Valor;
            // Unlike the profile request, these setters store values unchanged, with no trimming
            // of surrounding spaces.
            set => _nombre.Valor = value;
        }

        [JsonProperty(PropertyName = "Surname")]
        public String Apellido
        {
            get => _apellido.Valor;
            set => _apellido.Valor = value;
        }

        [JsonProperty(PropertyName = "DocumentIdentifier")]
        public String NIF
        {
            get => _nif.Valor;
            set => _nif.Valor = value;
        }

        [JsonProperty(PropertyName = "BirthDate")]
        public DateTime FechaNacimiento
        {
            get => _fechaNacimiento.Valor;
            set => _fechaNacimiento.Valor = value;
        }

        [JsonProperty(PropertyName = "Telephone")]
        public String Telefono
        {
            get => _telefono.Valor;
            set => _telefono.Valor = value;
        }

        /// <summary>
        /// The email value is serialized under the JSON name Login rather than Email.
        /// </summary>
        [JsonProperty(PropertyName = "Login")]
        public String Email
        {
            get => _email.Valor;
            set => _email.Valor = value;
        }

        [JsonProperty(PropertyName = "Password")]
        public String Contrasena
        {
            get => _contrasena.Valor;
            set => _contrasena.Valor = value;
        }

        [JsonProperty(PropertyName = "Platform")]
        public String Plataforma
        {
            get => _plataforma.Valor;
            set => _plataforma.Valor = value;
        }

        [JsonProperty(PropertyName = "CultureId")]
        public String Idioma
        {
            get => _idioma.Valor;
            set => _idioma.Valor = value;
        }

        [JsonProperty(PropertyName = "PostalCode")]
        public String CodigoPostal
        {
            get => _codigoPostal.Valor;
            set => _codigoPostal.Valor = value;
        }

        [JsonProperty(PropertyName = "CityId")]
        public Int32 Ciudad
        {
            // Values round-trip through text: Ciudad = 7 stores "7", and the getter parses it
            // back, so the stored string must hold a valid Int32.
            get => Int32.Parse(_ciudad.Valor);
            set => _ciudad.Valor = value.ToString();
        }

        [JsonProperty(PropertyName = "ProvinceId")]
        public Int32 Provincia
        {
            get => Int32.Parse(_provincia.Valor);
            set => _provincia.Valor = value.ToString();
        }

        [JsonProperty(PropertyName = "CountryId")]
        public Int32 Pais
        {
            get => Int32.Parse(_pais.Valor);
            set => _pais.Valor = value.ToString();
        }

        /// <summary>
        /// A plain auto-property with no wrapper, so it is never validated; the constructor sets it
        /// to false.
        /// </summary>
        [JsonProperty(PropertyName = "Mailing")]
        public Boolean Publicidad
        {
            get;
            set;
        }


        [JsonProperty(PropertyName = "StudentId")]
        public String IdEstudiante
        {
            get => _idEstudiante.Valor;
            set => _idEstudiante.Valor = value;
        }

        [JsonProperty(PropertyName = "UniversityId")]
        public Int32? Universidad
        {
            get => _universidad.Valor;
            set => _universidad.Valor = value;
        }
        /// <summary>
        /// Every wrapper is seeded before its rules are attached, so each starts with a defined
        /// value: empty strings, the current time, "0" for the location ids, and platform and
        /// culture from shared state.
        /// </summary>
        public RegistroRequest() : base()
        {
            Nombre = String.Empty;
            this._nombre.Validaciones.Add(new CampoNoNulo());
            this.propiedadesValidables.Add(this._nombre);

            Apellido = String.Empty;
            this._apellido.Validaciones.Add(new CampoNoNulo());
            this.propiedadesValidables.Add(this._apellido);

            NIF = String.Empty;
            this._nif.Validaciones.Add(new CampoNoNulo());
            this._nif.Validaciones.Add(new LongitudMax(20));
            this.propiedadesValidables.Add(this._nif);

            // The date must be assigned before the next line reads it, because the rule is built
            // from the stored timestamp; swapping the two lines would hand the rule whatever the
            // wrapper held before.
            this.FechaNacimiento = DateTime.Now;
            this._fechaNacimiento.Validaciones.Add(new FechaInicializada(this.FechaNacimiento));
            this.propiedadesValidables.Add(this._fechaNacimiento);

            Email = String.Empty;
            this._email.Validaciones.Add(new CampoNoNulo());
            this._email.Validaciones.Add(new FormatoEmail());
            this.propiedadesValidables.Add(this._email);

            Contrasena = String.Empty;
            this._contrasena.Validaciones.Add(new CampoNoNulo());
            this._contrasena.Validaciones.Add(new ContrasenaSegura());
            this.propiedadesValidables.Add(this._contrasena);

            // Read once at construction; the value does not follow later changes to what
            // Utils.ObtenerPlataforma returns.
            this.Plataforma = Utils.ObtenerPlataforma();
            this._plataforma.Validaciones.Add(new CampoNoNulo());
            this._plataforma.Validaciones.Add(new PlataformaValida());
            this.propiedadesValidables.Add(this._plataforma);

            // Copies the current culture of ModGlobal.IdiomaActual at construction, so a language
            // change made afterwards does not update this request.
            this.Idioma = ModGlobal.IdiomaActual.Cultura;
            this._idioma.Validaciones.Add(new CampoNoNulo());
            this._idioma.Validaciones.Add(new IdiomaValido());
            this.propiedadesValidables.Add(this._idioma);

            this.CodigoPostal = String.Empty;
            this._codigoPostal.Validaciones.Add(new CampoNoNulo());
            this.propiedadesValidables.Add(this._codigoPostal);

            this.Telefono = String.Empty;
            this._telefono.Validaciones.Add(new CampoNoNulo());
            this._telefono.Validaciones.Add(new LongitudMax(20));
            this.propiedadesValidables.Add(this._telefono);

            // Stores "0" in the wrapper; the rule attached next works on that text form.
            Ciudad = 0;
            this._ciudad.Validaciones.Add(new CampoNoNulo());
            this._ciudad.Validaciones.Add(new EnteroMayorQueZero());
            this.propiedadesValidables.Add(this._ciudad);

            Provincia = 0;
            this._provincia.Validaciones.Add(new CampoNoNulo());
            this._provincia.Validaciones.Add(new EnteroMayorQueZero());
            this.propiedadesValidables.Add(this._provincia);

            Pais = 0;
            this._pais.Validaciones.Add(new CampoNoNulo());
            this._pais.Validaciones.Add(new EnteroMayorQueZero());
            this.propiedadesValidables.Add(this._pais);

            // Student fields start as null and get no rules nor registration; Publicidad starts as
            // false.
            this.IdEstudiante = null;
            this.Universidad = null;
            this.Publicidad = false;
        }

        /// <summary>
        /// Walks the wrappers in a fixed order and returns the first failure, always as
        /// FIELD_INCORRECT. Platform and culture are registered with rules but never checked here,
        /// so if only they fail the generic ERROR_Campos message comes back. A password failing
        /// either of its rules yields ERROR_ContrasenaDebil.
        /// </summary>
        public ViewModelMessage GetFirstErrorCode()
        {
            if (!_nombre.EsValido())
            {
                return ViewModelMessage.ErrorMessage(Language.ERROR_FaltaNombre, ResponseResults.FIELD_INCORRECT);
            }
            if (!_apellido.EsValido())
            {
                return ViewModelMessage.ErrorMessage(Language.ERROR_FaltaApellido, ResponseResults.FIELD_INCORRECT);
            }
            if (!_nif.EsValido())
            {
                return ViewModelMessage.ErrorMessage(Language.ERROR_FaltaNif, ResponseResults.FIELD_INCORRECT);
            }
            if (!_email.EsValido())
            {
                return ViewModelMessage.ErrorMessage(Language.ERROR_FaltaCorreo, ResponseResults.FIELD_INCORRECT);
            }
            if (!_contrasena.EsValido())
            {
                return ViewModelMessage.ErrorMessage(Language.ERROR_ContrasenaDebil, ResponseResults.FIELD_INCORRECT);
            }
            if (!_telefono.EsValido())
            {
                return ViewModelMessage.ErrorMessage(Language.ERROR_TelefonoFormato, ResponseResults.FIELD_INCORRECT);
            }
            if (!_fechaNacimiento.EsValido())
            {
                return ViewModelMessage.ErrorMessage(Language.ERROR_FaltaFecha, ResponseResults.FIELD_INCORRECT);
            }
            if (!_codigoPostal.EsValido())
            {
                return ViewModelMessage.ErrorMessage(Language.ERROR_FaltaCodigoPostal, ResponseResults.FIELD_INCORRECT);
            }
            // One message covers all three location ids; evaluation stops at the first failing
            // wrapper.
            if (!_ciudad.EsValido() || !_provincia.EsValido() || !_pais.EsValido())
            {
                return ViewModelMessage.ErrorMessage(Language.ERROR_FaltaLocalizacion, ResponseResults.FIELD_INCORRECT);
            }
            // Reached when every checked field passes, so the method returns an error message even
            // then.
            return ViewModelMessage.ErrorMessage(Language.ERROR_Campos, ResponseResults.FIELD_INCORRECT);
        }
    }
}

/*
 * Holds a user's profile as a request whose public properties map to JSON names through Newtonsoft
 * attributes, while the values themselves live in ObjetoValidable wrappers. The constructor routes
 * each argument through its property setter, attaches validation rules to the matching wrapper and
 * adds it to the inherited propiedadesValidables list. The student fields and Publicidad get no
 * rules and are not registered. GetFirstErrorCode then queries the wrappers in a fixed order and
 * turns the first failure into a localized error message.
 */
using System;
using Newtonsoft.Json;
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Models.ResponseModels;
using Pegasus.Griffin.Recursos;
using Pegasus.Griffin.ReglasValidacion;

namespace Pegasus.Griffin
{
    /// <summary>
    /// Request model for profile data; each validated field pairs a private wrapper with a public
    /// property that reads and writes the wrapper's Valor, so the wrapper is the only storage.
    /// </summary>
    public class PerfilRequest : APIRequest
    {
        /// <summary>
        /// Each wrapper carries its own Validaciones list, filled in the constructor, so rules stay
        /// attached to the value they check.
        /// </summary>
        private ObjetoValidable<string> _nombre = new ObjetoValidable<string>();
        private ObjetoValidable<string> _apellido = new ObjetoValidable<string>();
        private ObjetoValidable<string> _nif = new ObjetoValidable<string>();
        private ObjetoValidable<string> _email = new ObjetoValidable<string>();
        private ObjetoValidable<DateTime> _fechaNacimiento = new ObjetoValidable<DateTime>();
        private ObjetoValidable<string> _telefono = new ObjetoValidable<string>();
        private ObjetoValidable<string> _codigoPostal = new ObjetoValidable<string>();
        /// <summary>
        /// City, province and country are kept as strings although their public properties are
        /// Int32; the properties convert in both directions.
        /// </summary>
        private ObjetoValidable<string> _ciudad = new ObjetoValidable<string>();
        private ObjetoValidable<string> _provincia = new ObjetoValidable<string>();
        private ObjetoValidable<string> _pais = new ObjetoValidable<string>();

        /// <summary>
        /// These three wrappers are never given rules nor added to propiedadesValidables, so they
        /// hold values without taking part in validation.
        /// </summary>
        private ObjetoValidable<string> _idEstudiante = new ObjetoValidable<string>();
        private ObjetoValidable<Int32?> _universidad = new ObjetoValidable<int?>();
        private ObjetoValidable<Int32?> _estadoEstudianteId = new ObjetoValidable<int?>();
        [JsonProperty(PropertyName = "Name")]
        public String Nombre
        {
            get => _nombre.Valor;
            // Null and empty strings are stored as they are, and anything else is trimmed: " Ana "
            // is stored as "Ana", and "" stays "".
            set => _nombre.Valor = string.IsNullOrEmpty(value) ? value : value.Trim();
        }

        [JsonProperty(PropertyName = "Surname")]
        public String Apellido
        {
            get => _apellido.Valor;
            set => _apellido.Valor = string.IsNullOrEmpty(value) ? value : value.Trim();
        }

        [JsonProperty(PropertyName = "DocumentIdentifier")]
        public String NIF
        {
            get => _nif.Valor;
            set => _nif.Valor = string.IsNullOrEmpty(value) ? value : value.Trim();
        }

        [JsonProperty(PropertyName = "Email")]
        public String Email
        {
            get => _email.Valor;
            set => _email.Valor = string.IsNullOrEmpty(value) ? value : value.Trim();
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
            set => _telefono.Valor = string.IsNullOrEmpty(value) ? value : value.Trim();
        }

        [JsonProperty(PropertyName = "PostalCode")]
        public String CodigoPostal
        {
            get => _codigoPostal.Valor;
            set => _codigoPostal.Valor = string.IsNullOrEmpty(value) ? value : value.Trim();
        }

        [JsonProperty(PropertyName = "CityId")]
        public Int32 Ciudad
        {
            // The setter stores the decimal text, for example 28 becomes "28", and the getter
            // parses it back, so the stored text must be a valid Int32 when read.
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
        /// A plain nullable field rather than a wrapped property, so it carries no rules and keeps
        /// null when no choice was given.
        /// </summary>
        [JsonProperty(PropertyName = "Mailing")]
        public Boolean? Publicidad;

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
        /// JsonIgnore keeps this value out of the serialized form in both directions; it exists
        /// only on the object.
        /// </summary>
        [JsonIgnore]
        public Int32? EstadoEstudianteId
        {
            get => _estadoEstudianteId.Valor;
            set => _estadoEstudianteId.Valor = value;
        }
        /// <summary>
        /// With no arguments every string is empty, the date is default(DateTime) and the three
        /// location ids are 0, each stored as "0". String arguments pass through the trimming
        /// setters before their rules are attached.
        /// </summary>
        public PerfilRequest(String nombre = "",
                                    String apellido = "",
                                    String nif = "",
                                    String email = "",
                                    DateTime nacimiento = new DateTime(),
                                    String telefono = "",
                                    String codigoPostal = "",
                                    int pais = 0,
                                    int provincia = 0,
                                    int ciudad = 0,
                                    Boolean? publicidad = null,
                                    String studentId = null,
                                    Int32? universityId = null,
                                    Int32? studentStatusId = null)
        {
            Nombre = nombre;
            this._nombre.Validaciones.Add(new CampoNoNulo());
            this.propiedadesValidables.Add(this._nombre);

            Apellido = apellido;
            this._apellido.Validaciones.Add(new CampoNoNulo());
            this.propiedadesValidables.Add(this._apellido);

            NIF = nif;
            this._nif.Validaciones.Add(new CampoNoNulo());
            // NIF and telephone both get LongitudMax with the argument 20, on top of the
            // CampoNoNulo rule.
            this._nif.Validaciones.Add(new LongitudMax(20));

            this.propiedadesValidables.Add(this._nif);

            FechaNacimiento = nacimiento;
            // The rule receives default(DateTime), the same value the nacimiento parameter
            // defaults to, so a call that omits the birth date stores exactly the value handed to
            // this rule.
            this._fechaNacimiento.Validaciones.Add(new FechaInicializada(new DateTime()));
            this.propiedadesValidables.Add(this._fechaNacimiento);

            Email = email;
            this._email.Validaciones.Add(new CampoNoNulo());
            this._email.Validaciones.Add(new FormatoEmail());
            this.propiedadesValidables.Add(this._email);

            Telefono = telefono;
            this._telefono.Validaciones.Add(new CampoNoNulo());
            this._telefono.Validaciones.Add(new LongitudMax(20));
            this.propiedadesValidables.Add(this._telefono);

            CodigoPostal = codigoPostal;
            this._codigoPostal.Validaciones.Add(new CampoNoNulo());
            this.propiedadesValidables.Add(this._codigoPostal);

            Ciudad = ciudad;
            this._ciudad.Validaciones.Add(new CampoNoNulo());
            // The integer rule is attached to the string wrapper, so it works on the text form the
            // Ciudad setter produced.
            this._ciudad.Validaciones.Add(new EnteroMayorQueZero());
            this.propiedadesValidables.Add(this._ciudad);

            Provincia = provincia;
            this._provincia.Validaciones.Add(new CampoNoNulo());
            this._provincia.Validaciones.Add(new EnteroMayorQueZero());
            this.propiedadesValidables.Add(this._provincia);

            Pais = pais;
            this._pais.Validaciones.Add(new CampoNoNulo());
            this._pais.Validaciones.Add(new EnteroMayorQueZero());
            this.propiedadesValidables.Add(this._pais);

            // Assigned without rules or registration, so GetFirstErrorCode never inspects these
            // values.
            this.IdEstudiante = studentId;
            this.Universidad = universityId;
            this.EstadoEstudianteId = studentStatusId;

            this.Publicidad = publicidad;
        }

        /// <summary>
        /// Checks the wrappers one at a time and returns on the first that fails, always with
        /// FIELD_INCORRECT. If every checked wrapper passes it still returns the generic
        /// ERROR_Campos message, so the result is always an error message.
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
            // Telephone is checked before the birth date, so with both invalid only
            // ERROR_TelefonoFormato is reported.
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
            // City, province and country share one message; the || chain stops at the first
            // failing wrapper, so the others are not evaluated.
            if (!_ciudad.EsValido() || !_provincia.EsValido() || !_pais.EsValido())
            {
                return ViewModelMessage.ErrorMessage(Language.ERROR_FaltaLocalizacion, ResponseResults.FIELD_INCORRECT);
            }
            return ViewModelMessage.ErrorMessage(Language.ERROR_Campos, ResponseResults.FIELD_INCORRECT);
        }
    }
}

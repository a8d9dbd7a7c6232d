/*
 * Maps a client profile from a JSON reply onto Spanish-named properties. Location parts arrive as
 * integer ids, and the student fields are optional. Value-type members keep their defaults when
 * their key is missing.
 */
using Newtonsoft.Json;
using System;

namespace Pegasus.Griffin
{
    public class PerfilResponse
    {
        [JsonProperty(PropertyName = "ClientId")]
        public int ClientId { get; set; }
        [JsonProperty(PropertyName = "Name")]
        public string Nombre { get; set; }
        [JsonProperty(PropertyName = "Surname")]
        public string Apellido { get; set; }
        [JsonProperty(PropertyName = "DocumentIdentifier")]
        public string NIF { get; set; }
        /// <summary>
        /// DateTime is not nullable, so a missing "BirthDate" key leaves the default value,
        /// 01/01/0001, rather than null.
        /// </summary>
        [JsonProperty(PropertyName = "BirthDate")]
        public DateTime FechaNacimiento { get; set; }
        [JsonProperty(PropertyName = "Telephone")]
        public string Telefono { get; set; }
        [JsonProperty(PropertyName = "Email")]
        public string Email { get; set; }
        [JsonProperty(PropertyName = "PostalCode")]
        public string CodigoPostal { get; set; }
        /// <summary>
        /// When these keys are missing, the ids read as 0, which callers cannot tell apart from a
        /// real 0.
        /// </summary>
        [JsonProperty(PropertyName = "CityId")]
        public int Ciudad { get; set; }
        [JsonProperty(PropertyName = "ProvinceId")]
        public int Provincia { get; set; }
        [JsonProperty(PropertyName = "RegionId")]
        public int Region { get; set; }
        [JsonProperty(PropertyName = "CountryId")]
        public int Pais { get; set; }

        [JsonProperty(PropertyName = "StudentId")]
        public string IdEstudiante { get; set; }
        /// <summary>
        /// Nullable, so these ids can hold no value when the key is null or absent, unlike the
        /// plain int ids above.
        /// </summary>
        [JsonProperty(PropertyName = "UniversityId")]
        public int? IdUniversidad { get; set; }
        [JsonProperty(PropertyName = "StudentStatusId")]
        public int? IdEstadoEstudiante { get; set; }
    }
}

using Newtonsoft.Json;
using System;
using Xamarin.Forms;

namespace Pegasus.Griffin
{
    public class LoginResponse
    {
        ///<value>Token del usuario</value>
        [JsonProperty(PropertyName = "CurrentToken")]
        public string Token { get; set; }
        ///<value>Fecha de caducidad del token en formato YYYYMMDDHHmmss</value>
        [JsonProperty(PropertyName = "TokenExpiresOn")]
        public string Caducidad { get; set; }
        /// <summary>
        /// Idioma de la respuesta
        /// </summary>
        [JsonProperty(PropertyName = "CultureId")]
        public string Idioma { get; set; }
        /// <summary>
        /// Id del cliente
        /// </summary>
        [JsonProperty(PropertyName = "ClientId")]
        public int IdCliente { get; set; }

        /// <summary>
        /// Versión de la API
        /// </summary>
        [JsonProperty(PropertyName = "Version")]
        public string Version { get; set; }


        /// <summary>
        /// The strings start empty rather than null and IdCliente starts at 0. Version is not set
        /// here and stays null.
        /// </summary>
        public LoginResponse(string token = "", string caducidad = "", string idioma = "")
        {
            Token = token;
            Caducidad = caducidad;
            Idioma = idioma;
            IdCliente = 0;
        }
    }


}

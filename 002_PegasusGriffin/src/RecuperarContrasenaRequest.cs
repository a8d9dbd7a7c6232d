/*
 * Plain email holder for password recovery that does not derive from APIRequest and has no
 * validation.
 */
using Newtonsoft.Json;

namespace Pegasus.Griffin
{
    public class RecuperarContrasenaRequest
    {
        [JsonProperty("Email")]
        public string Email { get; set; }
    }
}

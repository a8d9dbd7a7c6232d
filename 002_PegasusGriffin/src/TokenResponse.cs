/*
 * Maps an API version string and a flag that says whether to show a message.
 */
using Newtonsoft.Json;

namespace Pegasus.Griffin
{
    public class TokenResponse
    {
        [JsonProperty(PropertyName = "Version")]
        public string Version { get; set; }
        [JsonProperty(PropertyName = "ShowMessage")]
        public bool MostrarMensaje { get; set; }
    }
}

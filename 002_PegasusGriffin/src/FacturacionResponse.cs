/*
 * Carries billing details that Newtonsoft.Json maps to and from the keys named in the attributes.
 * City, province, region and country are held as integer ids, not names, and the values sit in
 * public fields rather than properties.
 */
using Newtonsoft.Json;
using SkiaSharp;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Pegasus.Griffin
{
    public class FacturacionResponse
    {
        [JsonProperty(PropertyName = "Name")]
        public string Nombre;
        [JsonProperty(PropertyName = "DocumentIdentifier")]
        public string NIF;
        [JsonProperty(PropertyName = "Address")]
        public string Direccion;
        [JsonProperty(PropertyName = "PostalCode")]
        public string Cp;
        [JsonProperty(PropertyName = "City")]
        public int Ciudad;
        [JsonProperty(PropertyName = "Province")]
        public int Provincia;
        [JsonProperty(PropertyName = "Region")]
        public int Region;
        [JsonProperty(PropertyName = "Country")]
        public int Pais;

		[JsonProperty(PropertyName = "TradeRegisterNumber")]
		public string TradeRegisterNumber;

		/// <summary>
		/// Every parameter is optional, so new FacturacionResponse() gives empty strings, zero for
		/// city, province and region, and 724 for the country. TradeRegisterNumber is never
		/// assigned here and stays null.
		/// </summary>
		public FacturacionResponse(string nombre = "", string nif = "", string direccion = "", string cp = "", int ciudad = 0, int provincia = 0, int region = 0, int pais = 724)
        {
            Nombre = nombre;
            NIF = nif;
            Direccion = direccion;
            Cp = cp;
            Ciudad = ciudad;
            Provincia = provincia;
            Pais = pais;
            Region = region;
        }

       
    }
}

/*
 * Charger price as a net amount, an amount with tax and the tax's name, read from the API's JSON
 * keys.
 */
using Newtonsoft.Json;

namespace Pegasus.Griffin.Models.ResponseModels
{
    public class TarifaCargadoresResponse
    {
        [JsonProperty(PropertyName = "Amount")]
        public decimal ImporteNeto { get; set; }
        [JsonProperty(PropertyName = "AmountWithTax")]
        public decimal ImporteConImpuesto { get; set; }
        [JsonProperty(PropertyName = "TaxName")]
        public string NombreImpuesto { get; set; }
    }
}

using Pegasus.Griffin.Recursos;
using Newtonsoft.Json;
using System;

namespace Pegasus.Griffin
{
    /// <summary>
    /// Invoice received from the server; the amount is a double here while Contrato and Multa use
    /// decimal.
    /// </summary>
    public class Factura
    {
        /// <summary>
        /// Identificador de la factura
        /// </summary>
        [JsonProperty(PropertyName = "InvoiceId")]
        public long FacturaId { get; set; }
        /// <summary>
        /// Numero de la factura 
        /// </summary>
        [JsonProperty(PropertyName = "InvoiceNumber")]
        public string NumeroFactura { get; set; }
        /// <summary>
        /// Fecha
        /// </summary>
        [JsonProperty(PropertyName = "BillingDate")]
        public DateTime Fecha { get; set; }
        /// <summary>
        /// Fecha como string
        /// </summary>
        public string FechaFormato => $"{Language.MenuFacturas_Solicitada}: {ModGlobal.IdiomaActual.FormatearFecha(Fecha, DateTimeFormatOptions.DateOnly)}";
        /// <summary>
        /// Importe de la factura
        /// </summary>
        [JsonProperty(PropertyName = "TotalAmount")]
        public double Importe { get; set; }

        /// <summary>
        /// The amount is formatted by the current country and the label by the current language, so
        /// the two can differ.
        /// </summary>
        public string ImporteFormato => $"{Language.MenuFacturas_Importe}: {ModGlobal.PaisActual.FormatearImporte(Importe)}";
    }
}

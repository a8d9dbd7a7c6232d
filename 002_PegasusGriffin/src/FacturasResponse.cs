using Newtonsoft.Json;
using System.Collections.Generic;

namespace Pegasus.Griffin
{
	/// <summary>
	/// One page of invoices, with the total page count.
	/// </summary>
	public class FacturasResponse
	{
		/// <summary>
		/// Listado de facturas a mostrar
		/// </summary>
		[JsonProperty(PropertyName = "Invoices")]
		public List<Factura> Facturas { get; set; }

		[JsonProperty(PropertyName = "MaxPages")]
		public int MaxPaginas { get; set; }
	}
}

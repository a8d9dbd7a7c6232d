using Newtonsoft.Json;
using System.Collections.Generic;

namespace Pegasus.Griffin
{
    /// <summary>
	/// Clase que representa la respuesta del servidor a una consulta de los contratos de un cliente
	/// </summary>
	public class ContratosResponse
    {
        /// <summary>
        /// Contracts already held by the client. MaxPages gives the total number of pages, so a
        /// caller can tell when to stop paging.
        /// </summary>
        [JsonProperty(PropertyName = "ClientContracts")]
        public List<Contrato> Contratos { get; set; }
        [JsonProperty(PropertyName = "MaxPages")]
        public int MaxPaginas { get; set; }
    }
}

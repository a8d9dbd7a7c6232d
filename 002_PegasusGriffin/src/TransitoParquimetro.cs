/*
 * Maps a parking-meter stay from the server's JSON onto Spanish-named properties, and adds
 * read-only display strings built from the current language and country held in ModGlobal.
 */
using Newtonsoft.Json;
using System;

namespace Pegasus.Griffin
{
    /// <summary>
    /// Estancia pagada en un parquímetro
    /// </summary>
    public class TransitoParquimetro
    {
        [JsonProperty(PropertyName = "TransitId")]
        public long Id { set; get; }

        /// <summary>
        /// Id of the same plate whose number is in Matricula.
        /// </summary>
        [JsonProperty(PropertyName = "ClientsPlateId")]
        public long MatriculaId { set; get; }

        [JsonProperty(PropertyName = "ClientsPlateNumber")]
        public string Matricula { set; get; }

        [JsonProperty(PropertyName = "ParkingMeterId")]
        public int AparcamientoId { set; get; }

        [JsonProperty(PropertyName = "ParkingMeterName")]
        public string Aparcamiento { set; get; }

        /// <summary>
        /// Zona (tipo de contrato) del parquímetro
        /// </summary>
        [JsonProperty(PropertyName = "ContractId")]
        public int ContratoId { set; get; }

        [JsonProperty(PropertyName = "EntryDate")]
        public DateTime FechaEntrada { set; get; }

        /// <summary>
        /// When this is null, FechaSalidaFormato yields an empty string, not the parked text that
        /// Transito shows.
        /// </summary>
        [JsonProperty(PropertyName = "ExitDate")]
        public DateTime? FechaSalida { set; get; }

        [JsonProperty(PropertyName = "Amount")]
        public decimal Precio { set; get; }

        /// <summary>
        /// La estancia aún se puede ampliar
        /// </summary>
        [JsonProperty(PropertyName = "Extendable")]
        public bool Ampliable { set; get; }

        /// <summary>
        /// IdiomaActual is read on each get, so the text follows a language change, but it must be
        /// set before the page binds to this.
        /// </summary>
        public string FechaEntradaFormato => ModGlobal.IdiomaActual.FormatearFecha(FechaEntrada, DateTimeFormatOptions.FullWithoutSeconds);

        public string FechaSalidaFormato => FechaSalida != null ? ModGlobal.IdiomaActual.FormatearFecha(FechaSalida.Value, DateTimeFormatOptions.FullWithoutSeconds) : "";

        /// <summary>
        /// Formatted with the rules of ModGlobal.PaisActual, which is read on each access.
        /// </summary>
        public string PrecioFormato => ModGlobal.PaisActual.FormatearImporte(Precio);
    }
}

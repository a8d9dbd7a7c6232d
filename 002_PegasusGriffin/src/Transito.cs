using Pegasus.Griffin.Recursos;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Pegasus.Griffin
{
    /// <summary>
    /// Estancia de una matrícula del cliente en un aparcamiento
    /// </summary>
    public class Transito
    {
        [JsonProperty(PropertyName = "TransitId")]
        public long Id { set; get; }

        [JsonProperty(PropertyName = "ClientsPlateNumber")]
        public string Matricula { set; get; }

        [JsonProperty(PropertyName = "CarParkName")]
        public string Aparcamiento { set; get; }

        [JsonProperty(PropertyName = "EntryDate")]
        public DateTime FechaEntrada { set; get; }

        /// <summary>
        /// Null mientras el vehículo sigue dentro
        /// </summary>
        [JsonProperty(PropertyName = "ExitDate")]
        public DateTime? FechaSalida { set; get; }

        [JsonProperty(PropertyName = "Amount")]
        public decimal Precio { set; get; }

        [JsonProperty(PropertyName = "Locked")]
        public bool Bloqueado { set; get; }

        /// <summary>
        /// Estancia devuelta al cliente
        /// </summary>
        [JsonProperty(PropertyName = "Cancelled")]
        public bool Cancelado { set; get; }

        [JsonProperty(PropertyName = "AppliedRates")]
        public List<string> TarifasAplicadas { set; get; }

        public string FechaEntradaFormato => ModGlobal.IdiomaActual.FormatearFecha(FechaEntrada, DateTimeFormatOptions.Full);

        /// <summary>
        /// Fecha de salida, o el texto de aparcado mientras no ha salido
        /// </summary>
        public string FechaCompra => FechaSalida != null ? ModGlobal.IdiomaActual.FormatearFecha(FechaSalida.Value, DateTimeFormatOptions.Full) : Language.Historico_Aparcado;

        public string PrecioFormato => ModGlobal.PaisActual.FormatearImporte(Precio);

        public string TextoBloqueado => Language.Historico_Bloqueado;

        /// <summary>
        /// Solo una estancia abierta se puede bloquear
        /// </summary>
        public bool IsActive => FechaSalida == null;

        public string LockedIcon => Bloqueado ? Constantes.ICONO_BLOQUEADO : Constantes.ICONO_DESBLOQUEADO;

        public Color LockedColor => Bloqueado ? (Color)Application.Current.Resources["MenuRojo"] : (Color)Application.Current.Resources["MenuIcono"];
    }
}

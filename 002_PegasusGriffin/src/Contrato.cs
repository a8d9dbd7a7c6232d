using Pegasus.Griffin.Recursos;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Pegasus.Griffin
{
    /// <summary>
    /// Clase custodia de contrato
    /// </summary>
    public class Contrato
    {
        /// <summary>
        /// Descripcion del contrato
        /// </summary>
        public string Descripcion => Tipo.Descripcion;

        /// <summary>
        /// Nombre del tipo de contrato
        /// </summary>
        public string Nombre => Tipo.Nombre;

        /// <summary>
        /// Duracion del contrato en horas
        /// </summary>
        public int Horas => Tipo.Duracion;

        /// <summary>
        /// Identificador
        /// </summary>
        [JsonProperty(PropertyName = "ClientsContractId")]
        public long Id { get; set; }

        /// <summary>
        /// Matricula asociadas al contrato,
        /// La primera matricula de la lista será la principal
        /// </summary>
        [JsonProperty(PropertyName = "ClientsPlates")]
        public List<Matricula> Matriculas { set; get; }

        /// <summary>
        /// Fecha de caducidad del contrato
        /// </summary>
        [JsonProperty(PropertyName = "ExpirationDate")]
        public DateTime FechaCaducidad { get; set; }

        /// <summary>
        /// Fecha de caducidad del contrato multientrada
        /// </summary>
        public DateTime FechaCaducidadMultientrada => FechaInicio.AddHours(Tipo.Duracion);

        /// <summary>
        /// Fecha de activacion del contrato
        /// </summary>
        [JsonProperty(PropertyName = "StartDate")]
        public DateTime FechaInicio { get; set; }

        /// <summary>
        /// Fecha en la que se realizó la compra del contrato
        /// </summary>
        [JsonProperty(PropertyName = "TransactionTime")]
        public DateTime FechaTransaccion { get; set; }

        /// <summary>
        /// Fecha inicial original del contrato
        /// </summary>
        [JsonProperty(PropertyName = "OriginalStartDate")]
        public DateTime FechaInicioOriginal { get; set; }

        /// <summary>
        /// Tipo de contrato
        /// </summary>
        [JsonProperty("Contract")]
        public TipoContrato Tipo { get; set; }

        /// <summary>
        /// Empty string rather than null when there are no plates, so bindings and MatriculaFormato
        /// never see null; the first plate in the list is taken as the main one.
        /// </summary>
        public string NumeroMatriculaPrincipal => Matriculas != null && Matriculas.Count >= 1 ? Matriculas[0].NumeroMatricula : "";

        /// <summary>
        /// Precio que se pagó por la compra del contrato
        /// </summary>
        [JsonProperty(PropertyName = "PurchaseAmount")]
        public decimal PrecioCompra { get; set; }

        /// <summary>
        /// Si el contrato está cancelado o no
        /// </summary>
        [JsonProperty(PropertyName = "Cancelled")]
        public bool Cancelado { get; set; }

        /// <summary>
        /// Si el contrato se renovará de forma automatica al expirar el plazo o no
        /// </summary>
        [JsonProperty(PropertyName = "AutoRenovation")]
        public bool Renovacion { get; set; }

        /// <summary>
        /// Si el contrato está activo
        /// </summary>
        [JsonProperty(PropertyName = "Active")]
        public bool Activo { get; set; }

        /// <summary>
        /// The leading spaces are part of the displayed text; every formatted line in this class
        /// starts with the same five spaces so they line up on screen.
        /// </summary>
        public string FechaLimite => $"     {Language.Contrato_Caducidad}: {ModGlobal.IdiomaActual.FormatearFecha(FechaCaducidad, DateTimeFormatOptions.DateOnly)}";

        public string FechaInicioFormato => $"     {Language.Contrato_Activacion}: {ModGlobal.IdiomaActual.FormatearFecha(FechaInicio, DateTimeFormatOptions.DateOnly)}";

        /// <summary>
        /// An inactive multi-entry contract has no real end yet, so a dashed placeholder is shown
        /// instead of FechaInicio plus the type's hours.
        /// </summary>
        public string FechaFinMultientradaFormato => !Activo ? $"     {Language.Contrato_Caducidad}: --/--/---- --:--" : $"     {Language.Contrato_Caducidad}: {ModGlobal.IdiomaActual.FormatearFecha(FechaCaducidadMultientrada, DateTimeFormatOptions.Full)}";

        /// <summary>
        /// Inactive contracts show only the date; once active the full date and time are shown,
        /// matching the end time of the multi-entry period.
        /// </summary>
        public string FechaInicioMultientradaFormato => !Activo ? $"     {Language.Contrato_Activacion}: {ModGlobal.IdiomaActual.FormatearFecha(FechaInicio, DateTimeFormatOptions.DateOnly)}" : (
                $"     {Language.Contrato_Activacion}: {ModGlobal.IdiomaActual.FormatearFecha(FechaInicio, DateTimeFormatOptions.Full)}");

        /// <summary>
        /// With several plates only the main one is listed plus a count of the rest, e.g. three
        /// plates give "main +2".
        /// </summary>
        public string MatriculaFormato => Matriculas != null && Matriculas.Count >= 1 ? (
                Matriculas.Count == 1 ? $"     {Language.Contrato_Matricula}: {NumeroMatriculaPrincipal}" : $"     {Language.Contrato_Matricula}: {NumeroMatriculaPrincipal} +{Matriculas.Count - 1}") : (
                "");

        /// <summary>
        /// Cancellation wins over every date check; the order of the branches below sets the colour
        /// priority.
        /// </summary>
        public Color ColorActivacion
        {
            get
            {
                if (Cancelado)
                {
                    return (Color)Application.Current.Resources["MenuRojo"];
                }
                else if (FechaInicio > DateTime.Now || (!Activo && FechaCaducidad >= DateTime.Now.AddMonths(-1)))
                {
                    return (Color)Application.Current.Resources["MenuIcono"];
                }
                else
                {
                    // Reached only for started contracts that are active or that expired more than
                    // a month ago: green while still valid, red once past the expiry date.
                    return FechaCaducidad > DateTime.Now
                        ? (Color)Application.Current.Resources["MenuVerde"]
                        : (Color)Application.Current.Resources["MenuRojo"];
                }
            }
        }

        /// <summary>
        /// Red only when expired and either active or expired over a month ago; an inactive
        /// contract expired within the last month stays neutral, as in ColorActivacion.
        /// </summary>
        public Color ColorFinalizado => FechaCaducidad < DateTime.Now && (Activo || FechaCaducidad < DateTime.Now.AddMonths(-1)) ? (Color)Application.Current.Resources["MenuRojo"] : (Color)Application.Current.Resources["MenuIcono"];

        /// <summary>
        /// Green only while now lies between start and expiry and the contract is active and not
        /// cancelled.
        /// </summary>
        public Color ColorInicio => FechaInicio < DateTime.Now && FechaCaducidad > DateTime.Now && !Cancelado && Activo ? (Color)Application.Current.Resources["MenuVerde"] : (Color)Application.Current.Resources["MenuIcono"];
    }
}

/*
 * Lists the REST endpoint addresses, grouped by area, each built by appending a relative path to
 * Constantes.API_URL. Every property is recomputed on each read rather than cached, so it reflects
 * the base value at that moment. The base is joined with no separator, so it must end with a
 * slash. Several properties resolve to identical strings, and the address alone does not tell
 * those operations apart.
 */
using System;
namespace Pegasus.Griffin
{
    public static class URLs
    {
        #region CLIENTE

        /// <summary>
        /// Both login operations live under LoginV2, the same prefix PingURL uses at the end of the
        /// class.
        /// </summary>
        public static string IniciarSesionURL { get { return $"{Constantes.API_URL}LoginV2/Authenticate"; } }
        public static string RecuperarContrasenaURL { get { return $"{Constantes.API_URL}LoginV2/Recover"; } }

        /// <summary>
        /// ObtenerClienteURL, RegistrarClienteURL and ActualizarPerfilURL all yield the bare
        /// ClientV2 address.
        /// </summary>
        public static string ObtenerClienteURL { get { return $"{Constantes.API_URL}ClientV2"; } }
        public static string RegistrarClienteURL { get { return $"{Constantes.API_URL}ClientV2"; } }

        public static string ActualizarPerfilURL { get { return $"{Constantes.API_URL}ClientV2"; } }
        public static string ActualizarIdiomaURL { get { return $"{Constantes.API_URL}ClientV2/Language"; } }
        public static string ActualizarContrasenaURL { get { return $"{Constantes.API_URL}ClientV2/Pass"; } }
        /// <summary>
        /// ActualizarFacturacionURL and ObtenerDatosFacturacionURL share the ClientV2/Billing
        /// address.
        /// </summary>
        public static string ActualizarFacturacionURL { get { return $"{Constantes.API_URL}ClientV2/Billing"; } }
        public static string ObtenerDatosFacturacionURL { get { return $"{Constantes.API_URL}ClientV2/Billing"; } }

        public static string ObtenerComprasClienteURL { get { return $"{Constantes.API_URL}ClientV2/Purchases"; } }

        /// <summary>
        /// All four card properties yield the same ClientV2/Cards address.
        /// </summary>
        public static string ObtenerTarjetasURL { get { return $"{Constantes.API_URL}ClientV2/Cards"; } }
        public static string CrearTarjetaURL { get { return $"{Constantes.API_URL}ClientV2/Cards"; } }
        public static string EliminarTarjetaURL { get { return $"{Constantes.API_URL}ClientV2/Cards"; } }
        public static string CambiarTarjetaURL { get { return $"{Constantes.API_URL}ClientV2/Cards"; } }

        /// <summary>
        /// Writing and reading the rating share one address.
        /// </summary>
        public static string ActualizarValoracionURL { get { return $"{Constantes.API_URL}ClientV2/Rating"; } }
        public static string ObtenerValoracionURL { get { return $"{Constantes.API_URL}ClientV2/Rating"; } }

        /// <summary>
        /// Plates currently in a car park come from PlatesV2/InPark. The similarly named
        /// ObtenerHayMatriculasEnParkingURL uses TransitsV2/Open instead.
        /// </summary>
        public static string ObtenerMatriculasEnParkingURL { get { return $"{Constantes.API_URL}PlatesV2/InPark"; } }
        /// <summary>
        /// Listing, creating, updating and deleting plates all yield the bare PlatesV2 address.
        /// </summary>
        public static string ObtenerMatriculasURL { get { return $"{Constantes.API_URL}PlatesV2"; } }
        public static string CrearMatriculaURL { get { return $"{Constantes.API_URL}PlatesV2"; } }
        public static string ActualizarMatriculaURL { get { return $"{Constantes.API_URL}PlatesV2"; } }
        public static string EliminarMatriculaURL { get { return $"{Constantes.API_URL}PlatesV2"; } }

        public static string ObtenerEntidadesAsociadasURL { get { return $"{Constantes.API_URL}ClientV2/AssociatedEntities"; } }
        /// <summary>
        /// Preference update and read share ClientV2/Setting.
        /// </summary>
        public static string ActualizarPreferenciaURL { get { return $"{Constantes.API_URL}ClientV2/Setting"; } }
        public static string ObtenerPreferenciaURL { get { return $"{Constantes.API_URL}ClientV2/Setting"; } }

        /// <summary>
        /// Though placed in the client region, both multi-entry addresses sit under ContractV2.
        /// </summary>
        public static string ActualizarFechaMultientradaURL { get { return $"{Constantes.API_URL}ContractV2/Multientry"; } }
        public static string ComprobarActivacionMultientradaURL { get { return $"{Constantes.API_URL}ContractV2/CheckMultientry"; } }

        /// <summary>
        /// The token check and account removal both sit under ClientV2; removal uses the SignOut
        /// path.
        /// </summary>
        public static string ComprobarTokenURL { get { return $"{Constantes.API_URL}ClientV2/Check"; } }

        public static string EliminarClienteURL { get { return $"{Constantes.API_URL}ClientV2/SignOut"; } }

        /// <summary>
        /// The three car park exception properties yield one address.
        /// </summary>
        public static string ObtenerExcepcionesAparcamientosURL { get { return $"{Constantes.API_URL}ClientV2/CarParkException"; } }
        public static string CrearExcepcionAparcamientoURL { get { return $"{Constantes.API_URL}ClientV2/CarParkException"; } }
        public static string EliminarExcepcionAparcamientoURL { get { return $"{Constantes.API_URL}ClientV2/CarParkException"; } }

        #endregion

        #region MENSAJES

        public static string ObtenerMensajeURL { get { return $"{Constantes.API_URL}ClientV2/Message"; } }

        #endregion

        #region VERSION

        /// <summary>
        /// Both addresses in the version region sit under ClientV2, including the transit block.
        /// </summary>
        public static string ComprobarVersionURL { get { return $"{Constantes.API_URL}ClientV2/Version"; } }
        public static string BloquearTransitoURL { get { return $"{Constantes.API_URL}ClientV2/BlockTransit"; } }

        #endregion

        #region CONTRATOS

        /// <summary>
        /// Listed with contracts but built on the ParksV2 prefix.
        /// </summary>
        public static string ObtenerAparcamientosContratoURL { get { return $"{Constantes.API_URL}ParksV2/Contract"; } }

        public static string ObtenerContratosURL { get { return $"{Constantes.API_URL}ContractV2"; } }
        public static string ObtenerContratosClienteURL { get { return $"{Constantes.API_URL}ContractV2/Client"; } }
        public static string AbonarContratoURL { get { return $"{Constantes.API_URL}ContractV2/Buy"; } }
        public static string AbonarSuplementosURL { get { return $"{Constantes.API_URL}ContractV2/Supplement"; } }
        public static string ActualizarRenovacionURL { get { return $"{Constantes.API_URL}ContractV2/Renovation"; } }

        #endregion

        #region TRANSITOS

        public static string ObtenerTransitosURL { get { return $"{Constantes.API_URL}TransitsV2"; } }
        public static string ObtenerHayMatriculasEnParkingURL { get { return $"{Constantes.API_URL}TransitsV2/Open"; } }

        #endregion

        #region PARQUIMETROS

        /// <summary>
        /// Meters, their transits, physical zones, server time, fines, fine cancellation and
        /// extension all sit under ParkingMeterV2.
        /// </summary>
        public static string ObtenerParquimetrosURL { get { return $"{Constantes.API_URL}ParkingMeterV2"; } }
        public static string ObtenerParquimetrosSimplificadoURL { get { return $"{Constantes.API_URL}ParkingMeterV2/Simplified"; } }
        public static string ObtenerTransitosParquimetrosURL { get { return $"{Constantes.API_URL}ParkingMeterV2/Transits"; } }
        public static string ObtenerZonasFisicasURL { get { return $"{Constantes.API_URL}ParkingMeterV2/PhysicalZones"; } }
        public static string ObtenerHoraURL { get { return $"{Constantes.API_URL}ParkingMeterV2/GetServerTime"; } }

        /// <summary>
        /// Same string as ObtenerParquimetrosURL.
        /// </summary>
        public static string ComprobarParquimetroURL { get { return $"{Constantes.API_URL}ParkingMeterV2"; } }

        public static string ObtenerMultasURL { get { return $"{Constantes.API_URL}ParkingMeterV2/Fines"; } }
        public static string AnularMultaURL { get { return $"{Constantes.API_URL}ParkingMeterV2/CancelFine"; } }

        public static string AmpliarParquimetroURL { get { return $"{Constantes.API_URL}ParkingMeterV2/Extend"; } }

        #endregion

        #region APARCAMIENTOS

        /// <summary>
        /// City and simplified car park lists, calendar, special dates and characteristics are all
        /// under ParksV2.
        /// </summary>
        public static string ObtenerAparcamientosURL { get { return $"{Constantes.API_URL}ParksV2/City"; } }
        public static string ObtenerAparcamientosSimplificadosURL { get { return $"{Constantes.API_URL}ParksV2/Simplified"; } }
        public static string ObtenerCalendarioURL { get { return $"{Constantes.API_URL}ParksV2/Calendar"; } }
        public static string ObtenerDiasEspecialesURL { get { return $"{Constantes.API_URL}ParksV2/SpecialDates"; } }
        public static string ObtenerCaracteristicasURL { get { return $"{Constantes.API_URL}ParksV2/Characteristics"; } }

        #endregion

        #region FACTURAS

        public static string ObtenerFacturasURL { get { return $"{Constantes.API_URL}InvoicesV2"; } }
        /// <summary>
        /// Requesting and resending an invoice are separate sub-paths of InvoicesV2.
        /// </summary>
        public static string PedirFacturaURL { get { return $"{Constantes.API_URL}InvoicesV2/Request"; } }
        public static string ReenviarFacturaURL { get { return $"{Constantes.API_URL}InvoicesV2/Resend"; } }

        #endregion

        #region CARGADORES

        /// <summary>
        /// The charger list and a single charger differ only by the plural Chargers versus the
        /// singular Charger.
        /// </summary>
        public static string ObtenerDispositivosURL { get { return $"{Constantes.API_URL}Charges/Chargers"; } }
        public static string ObtenerDispositivoNombreURL { get { return $"{Constantes.API_URL}Charges/Charger"; } }
        public static string ObtenerTarifaCargadoresURL { get { return $"{Constantes.API_URL}Charges/Rates"; } }
        /// <summary>
        /// Sits under Files rather than Charges, unlike the rest of the charger region.
        /// </summary>
        public static string ObtenerFicheroCargadoresURL { get { return $"{Constantes.API_URL}Files/Charger"; } }

        public static string ObtenerTerminosCargadoresURL { get { return $"{Constantes.API_URL}Charges/Terms"; } }

        /// <summary>
        /// The location addresses sit in the charger region. Zoom, provinces and cities write the
        /// prefix as locationV2, while countries writes LocationV2; each string keeps the casing
        /// written here.
        /// </summary>
        public static string ObtenerZoomURL { get { return $"{Constantes.API_URL}locationV2/Zoom"; } }
        public static string ObtenerPaisesURL { get { return $"{Constantes.API_URL}LocationV2/Countries"; } }
        public static string ObtenerProvinciasURL { get { return $"{Constantes.API_URL}locationV2/Provinces/Country"; } }
        public static string ObtenerCiudadesURL { get { return $"{Constantes.API_URL}locationV2/Cities/Province"; } }

        /// <summary>
        /// ObtenerCargasURL and PararCargaURL yield the same bare Charges address. CrearCargaURL
        /// adds /Create.
        /// </summary>
        public static string ObtenerCargasURL { get { return $"{Constantes.API_URL}Charges"; } }
        public static string CrearCargaURL { get { return $"{Constantes.API_URL}Charges/Create"; } }
        public static string PararCargaURL { get { return $"{Constantes.API_URL}Charges"; } }

        #endregion

        #region PING

        public static string PingURL { get { return $"{Constantes.API_URL}LoginV2/EchoPing"; } }

        #endregion
    }
}

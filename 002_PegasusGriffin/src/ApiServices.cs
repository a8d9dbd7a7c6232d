/*
 * Maps each public method to one server call by choosing the HTTP verb, a URL from URLs, and
 * either a JSON body or query parameters, then passes them to the generic Peticion. Peticion sends
 * the call through ApiRequest and adds a Bearer header from ModGlobal.Token when there is one. It
 * turns a null reply or a caught exception into an error envelope of the caller's response type,
 * so callers check Success instead of catching. Query values first go through Parametros, which
 * formats them without depending on the device culture. URLs are read through a lambda when the
 * request is sent, and the token is read on each call.
 */
using Pegasus.APIUtils;
using Pegasus.Griffin.Models;
using Pegasus.Griffin.Models.Entidades;
using Pegasus.Griffin.Models.RequestModels;
using Pegasus.Griffin.Models.ResponseModels;
using Pegasus.Griffin.Recursos;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace Pegasus.Griffin
{
    /// <summary>
    /// Llamadas al servidor. Cada respuesta llega en el sobre ApiResponse; ningún método lanza
    /// excepciones: un fallo vuelve como ApiResponse de error con un mensaje de Language
    /// </summary>
    public static class ApiServices
    {
        #region CLIENTE

        /// <summary>
        /// Login sends its request object as the JSON body. Before a token exists in ModGlobal,
        /// this call and the other pre-session calls go out without an Authorization header.
        /// </summary>
        public static Task<ApiResponse<LoginResponse>> IniciarSesion(LoginRequest request) => Peticion<ApiResponse<LoginResponse>>(HttpMethod.Post, () => URLs.IniciarSesionURL, request);
        public static Task<ApiResponse> RecuperarContrasena(string email) => Peticion<ApiResponse>(HttpMethod.Post, () => URLs.RecuperarContrasenaURL, new RecuperarContrasenaRequest { Email = email });
        public static Task<ApiResponse> RegistrarCliente(RegistroRequest request) => Peticion<ApiResponse>(HttpMethod.Post, () => URLs.RegistrarClienteURL, request);
        public static Task<ApiResponse<string>> ComprobarVersion() => Peticion<ApiResponse<string>>(HttpMethod.Get, () => URLs.ComprobarVersionURL);
        /// <summary>
        /// When the server rejects the token with a 401 or 403 status, this call returns an
        /// envelope with TOKEN_INCORRECT and ERROR_TokenCaducado rather than throwing.
        /// </summary>
        public static Task<ApiResponse<TokenResponse>> ComprobarToken() => Peticion<ApiResponse<TokenResponse>>(HttpMethod.Get, () => URLs.ComprobarTokenURL);

        public static Task<ApiResponse<PerfilResponse>> ObtenerDatosCliente() => Peticion<ApiResponse<PerfilResponse>>(HttpMethod.Get, () => URLs.ObtenerClienteURL);
        public static Task<ApiResponse> ActualizarPerfilCliente(PerfilRequest request) => Peticion<ApiResponse>(HttpMethod.Put, () => URLs.ActualizarPerfilURL, request);
        public static Task<ApiResponse> ActualizarIdiomaCliente(string cultura) => Peticion<ApiResponse>(HttpMethod.Put, () => URLs.ActualizarIdiomaURL, new ActualizarIdiomaRequest { CultureId = cultura });
        public static Task<ApiResponse> ActualizarContrasena(ContrasenaRequest request) => Peticion<ApiResponse>(HttpMethod.Put, () => URLs.ActualizarContrasenaURL, request);
        /// <summary>
        /// A DELETE with no body and no parameters, so the server can identify the client only by
        /// the Authorization header.
        /// </summary>
        public static Task<ApiResponse> EliminarCliente() => Peticion<ApiResponse>(HttpMethod.Delete, () => URLs.EliminarClienteURL);

        public static Task<ApiResponse<FacturacionResponse>> ObtenerDatosFacturacion() => Peticion<ApiResponse<FacturacionResponse>>(HttpMethod.Get, () => URLs.ObtenerDatosFacturacionURL);
        public static Task<ApiResponse> ActualizarFacturacionCliente(PerfilFacturacionRequest request) => Peticion<ApiResponse>(HttpMethod.Put, () => URLs.ActualizarFacturacionURL, request);

        /// <summary>
        /// The body is null and the setting id travels in the query string as invariant text.
        /// </summary>
        public static Task<ApiResponse<bool>> ObtenerPreferencias(int id) => Peticion<ApiResponse<bool>>(HttpMethod.Get, () => URLs.ObtenerPreferenciaURL, null, Parametros("SettingId", id));
        /// <summary>
        /// Parametros sends the flag as lowercase "true" or "false", not the "True" or "False" that
        /// Convert.ToString would give.
        /// </summary>
        public static Task<ApiResponse> ActualizarPreferencias(bool valor, int id) => Peticion<ApiResponse>(HttpMethod.Put, () => URLs.ActualizarPreferenciaURL, null, Parametros("SettingId", id, "Value", valor));

        public static Task<ApiResponse> ActualizarValoración(ClientRatingRequest request) => Peticion<ApiResponse>(HttpMethod.Put, () => URLs.ActualizarValoracionURL, request);
        public static Task<ApiResponse<ClientRatingResponse>> ObtenerValoracion() => Peticion<ApiResponse<ClientRatingResponse>>(HttpMethod.Get, () => URLs.ObtenerValoracionURL);
        public static Task<ApiResponse<MessageResponse>> ObtenerMensaje() => Peticion<ApiResponse<MessageResponse>>(HttpMethod.Get, () => URLs.ObtenerMensajeURL);

        public static Task<ApiResponse<List<EntidadAsociada>>> ObtenerEntidadesAsociadas() => Peticion<ApiResponse<List<EntidadAsociada>>>(HttpMethod.Get, () => URLs.ObtenerEntidadesAsociadasURL);

        /// <summary>
        /// Paged listing: offset and count go out as CurrentReg and RegsByPage. For example, offset
        /// 20 and count 10 become the query values "20" and "10".
        /// </summary>
        public static Task<ApiResponse<AparcamientoExcepcionesResponse>> ObtenerExcepcionesDeAparcamientos(int offset, int count) => Peticion<ApiResponse<AparcamientoExcepcionesResponse>>(HttpMethod.Get, () => URLs.ObtenerExcepcionesAparcamientosURL, null, Parametros("CurrentReg", offset, "RegsByPage", count));
        /// <summary>
        /// Both ids travel as query parameters and the body is null.
        /// </summary>
        public static Task<ApiResponse> CrearExcepcionAparcamiento(int idAparcamiento, long idMatricula) => Peticion<ApiResponse>(HttpMethod.Post, () => URLs.CrearExcepcionAparcamientoURL, null, Parametros("CarParkId", idAparcamiento, "ClientsPlateId", idMatricula));
        /// <summary>
        /// For DELETE, Peticion sends no body, so both ids must be in the query.
        /// </summary>
        public static Task<ApiResponse> EliminarExcepcionAparcamiento(int idAparcamiento, long idMatricula) => Peticion<ApiResponse>(HttpMethod.Delete, () => URLs.EliminarExcepcionAparcamientoURL, null, Parametros("CarParkId", idAparcamiento, "ClientsPlateId", idMatricula));

        /// <summary>
        /// Both dates go through Parametros as yyyy-MM-ddTHH:mm:ss with no offset, so the clock
        /// time is sent whatever the DateTime's Kind is.
        /// </summary>
        public static Task<ApiResponse<ComprasResponse>> ObtenerMovimientosCliente(int offset, DateTime desde, DateTime hasta, int count) => Peticion<ApiResponse<ComprasResponse>>(HttpMethod.Get, () => URLs.ObtenerComprasClienteURL, null, Parametros("CurrentReg", offset, "StartDate", desde, "EndDate", hasta, "RegsByPage", count));
        /// <summary>
        /// POST with the transit id in the query and no body.
        /// </summary>
        public static Task<ApiResponse> BloquearTransito(long id) => Peticion<ApiResponse>(HttpMethod.Post, () => URLs.BloquearTransitoURL, null, Parametros("TransitId", id));

        #endregion

        #region TARJETAS Y MATRICULAS

        public static Task<ApiResponse<List<Tarjeta>>> ObtenerTarjetas() => Peticion<ApiResponse<List<Tarjeta>>>(HttpMethod.Get, () => URLs.ObtenerTarjetasURL);
        /// <summary>
        /// The card id goes in the query because DELETE carries no body.
        /// </summary>
        public static Task<ApiResponse> EliminarTarjeta(long id) => Peticion<ApiResponse>(HttpMethod.Delete, () => URLs.EliminarTarjetaURL, null, Parametros("ClientsCardId", id));

        public static Task<ApiResponse<List<Matricula>>> ObtenerMatriculas() => Peticion<ApiResponse<List<Matricula>>>(HttpMethod.Get, () => URLs.ObtenerMatriculasURL);
        /// <summary>
        /// Create and update send their request objects as JSON, with POST and PUT respectively.
        /// </summary>
        public static Task<ApiResponse> CrearMatricula(MatriculaRequest request) => Peticion<ApiResponse>(HttpMethod.Post, () => URLs.CrearMatriculaURL, request);
        public static Task<ApiResponse> ActualizarMatricula(EditarMatriculaRequest request) => Peticion<ApiResponse>(HttpMethod.Put, () => URLs.ActualizarMatriculaURL, request);
        /// <summary>
        /// As with cards, the plate id is a query parameter of the DELETE.
        /// </summary>
        public static Task<ApiResponse> EliminarMatricula(long id) => Peticion<ApiResponse>(HttpMethod.Delete, () => URLs.EliminarMatriculaURL, null, Parametros("ClientsPlateId", id));
        public static Task<ApiResponse<List<MatriculaEnParking>>> ObtenerMatriculasEnParking() => Peticion<ApiResponse<List<MatriculaEnParking>>>(HttpMethod.Get, () => URLs.ObtenerMatriculasEnParkingURL);
        /// <summary>
        /// On failure the error envelope sets no Data, so callers must check Success before reading
        /// Data to tell none apart from a failed call.
        /// </summary>
        public static Task<ApiResponse<bool>> ObtenerHayMatriculasEnParking() => Peticion<ApiResponse<bool>>(HttpMethod.Get, () => URLs.ObtenerHayMatriculasEnParkingURL);

        #endregion

        #region FACTURAS Y TRANSITOS

        /// <summary>
        /// POST with a JSON body, whereas resending an invoice passes only its id in the query.
        /// </summary>
        public static Task<ApiResponse> PedirFactura(FacturaRequest request) => Peticion<ApiResponse>(HttpMethod.Post, () => URLs.PedirFacturaURL, request);
        public static Task<ApiResponse<FacturasResponse>> ObtenerFacturas(int offset, int count) => Peticion<ApiResponse<FacturasResponse>>(HttpMethod.Get, () => URLs.ObtenerFacturasURL, null, Parametros("CurrentReg", offset, "RegsByPage", count));
        public static Task<ApiResponse> ReenviarFactura(long id) => Peticion<ApiResponse>(HttpMethod.Post, () => URLs.ReenviarFacturaURL, null, Parametros("InvoiceId", id));

        /// <summary>
        /// Uses the same four query fields as client purchases: paging plus a date range formatted
        /// by Parametros.
        /// </summary>
        public static Task<ApiResponse<TransitosResponse>> ObtenerTransitos(int offset, DateTime desde, DateTime hasta, int count) => Peticion<ApiResponse<TransitosResponse>>(HttpMethod.Get, () => URLs.ObtenerTransitosURL, null, Parametros("CurrentReg", offset, "StartDate", desde, "EndDate", hasta, "RegsByPage", count));
        public static Task<ApiResponse<TransitosParquimetrosResponse>> ObtenerTransitosParquimetros(int offset, DateTime desde, DateTime hasta, int count) => Peticion<ApiResponse<TransitosParquimetrosResponse>>(HttpMethod.Get, () => URLs.ObtenerTransitosParquimetrosURL, null, Parametros("CurrentReg", offset, "StartDate", desde, "EndDate", hasta, "RegsByPage", count));

        #endregion

        #region CONTRATOS

        /// <summary>
        /// The four contract queries share two private helpers and differ only in the contract type
        /// constant: TipoContratoMultientrada for bonos and TipoContratoAbono for abonos.
        /// </summary>
        public static Task<ApiResponse<ContratosResponse>> ObtenerBonosCliente(int offset, int count) => ContratosCliente(Constantes.TipoContratoMultientrada, offset, count);
        public static Task<ApiResponse<ContratosResponse>> ObtenerAbonosCliente(int offset, int count) => ContratosCliente(Constantes.TipoContratoAbono, offset, count);
        public static Task<ApiResponse<CompraContratosResponse>> ObtenerBonosMultientrada(int idAparcamiento, int offset, int count) => Contratos(idAparcamiento, Constantes.TipoContratoMultientrada, offset, count);
        public static Task<ApiResponse<CompraContratosResponse>> ObtenerAbonosMensuales(int idAparcamiento, int offset, int count) => Contratos(idAparcamiento, Constantes.TipoContratoAbono, offset, count);

        /// <summary>
        /// The client's own contracts of one type, with no car park filter.
        /// </summary>
        private static Task<ApiResponse<ContratosResponse>> ContratosCliente(int tipo, int offset, int count) => Peticion<ApiResponse<ContratosResponse>>(HttpMethod.Get, () => URLs.ObtenerContratosClienteURL, null, Parametros("ContractTypeId", tipo, "CurrentReg", offset, "RegsByPage", count));
        /// <summary>
        /// Contracts offered at one car park. CarParkId joins the type and paging parameters, all
        /// in the query.
        /// </summary>
        private static Task<ApiResponse<CompraContratosResponse>> Contratos(int idAparcamiento, int tipo, int offset, int count) => Peticion<ApiResponse<CompraContratosResponse>>(HttpMethod.Get, () => URLs.ObtenerContratosURL, null, Parametros("CarParkId", idAparcamiento, "ContractTypeId", tipo, "CurrentReg", offset, "RegsByPage", count));

        /// <summary>
        /// Lists the car parks where a contract applies, in the simplified id-and-name form.
        /// </summary>
        public static Task<ApiResponse<List<AparcamientoSimplificado>>> ObtenerAparcamientosContrato(int idContrato) => Peticion<ApiResponse<List<AparcamientoSimplificado>>>(HttpMethod.Get, () => URLs.ObtenerAparcamientosContratoURL, null, Parametros("ContractId", idContrato));
        /// <summary>
        /// Unlike most checks here, this one is a POST with a JSON body.
        /// </summary>
        public static Task<ApiResponse<ComprobarActivacionMultientradaResponse>> ComprobarActivacionMultientrada(ComprobarActivacionMultientradaRequest request) => Peticion<ApiResponse<ComprobarActivacionMultientradaResponse>>(HttpMethod.Post, () => URLs.ComprobarActivacionMultientradaURL, request);
        public static Task<ApiResponse> AbonarContrato(PagoRequest request) => Peticion<ApiResponse>(HttpMethod.Post, () => URLs.AbonarContratoURL, request);
        public static Task<ApiResponse> AbonarSuplementos(ComprarSuplementosRequest request) => Peticion<ApiResponse>(HttpMethod.Post, () => URLs.AbonarSuplementosURL, request);
        public static Task<ApiResponse> ActualizarRenovacion(RenovacionRequest request) => Peticion<ApiResponse>(HttpMethod.Put, () => URLs.ActualizarRenovacionURL, request);
        /// <summary>
        /// Contract updates use PUT with a JSON body.
        /// </summary>
        public static Task<ApiResponse> ActualizarFechaMultientrada(ActualizarFechaMultientradaRequest request) => Peticion<ApiResponse>(HttpMethod.Put, () => URLs.ActualizarFechaMultientradaURL, request);

        #endregion

        #region APARCAMIENTOS Y PARQUIMETROS

        /// <summary>
        /// Each item is read into Aparcamiento through its JsonProperty names.
        /// </summary>
        public static Task<ApiResponse<List<Aparcamiento>>> ObtenerAparcamientos() => Peticion<ApiResponse<List<Aparcamiento>>>(HttpMethod.Get, () => URLs.ObtenerAparcamientosURL);
        public static Task<ApiResponse<List<AparcamientoSimplificado>>> ObtenerAparcamientosSimplificado() => Peticion<ApiResponse<List<AparcamientoSimplificado>>>(HttpMethod.Get, () => URLs.ObtenerAparcamientosSimplificadosURL);
        /// <summary>
        /// Supplies the special days that CalculoTarifaParquimetros turns into DiasEspecialesDto.
        /// </summary>
        public static Task<ApiResponse<List<DiasEspeciales>>> ObtenerDiasEspeciales(int id) => Peticion<ApiResponse<List<DiasEspeciales>>>(HttpMethod.Get, () => URLs.ObtenerDiasEspecialesURL, null, Parametros("CarParkId", id));

        /// <summary>
        /// Parking meters come back in the same id-and-name shape as car parks.
        /// </summary>
        public static Task<ApiResponse<List<AparcamientoSimplificado>>> ObtenerParquimetrosSimplificado() => Peticion<ApiResponse<List<AparcamientoSimplificado>>>(HttpMethod.Get, () => URLs.ObtenerParquimetrosSimplificadoURL);
        /// <summary>
        /// A parking meter's zones arrive as TipoContrato, the type CalculoTarifaParquimetros takes
        /// to build its contract.
        /// </summary>
        public static Task<ApiResponse<List<TipoContrato>>> ObtenerZonasFisicas(int idParquimetro) => Peticion<ApiResponse<List<TipoContrato>>>(HttpMethod.Get, () => URLs.ObtenerZonasFisicasURL, null, Parametros("ParkingMeterId", idParquimetro));
        /// <summary>
        /// The server's UTC time is read into ApiResponse&lt;DateTime&gt;.
        /// </summary>
        public static Task<ApiResponse<DateTime>> ObtenerHoraUTCServidor() => Peticion<ApiResponse<DateTime>>(HttpMethod.Get, () => URLs.ObtenerHoraURL);
        public static Task<ApiResponse> ComprarParquimetro(ComprarParquimetroRequest request) => Peticion<ApiResponse>(HttpMethod.Post, () => URLs.ComprobarParquimetroURL, request);
        public static Task<ApiResponse> AmpliarParquimetro(AmpliarParquimetroRequest request) => Peticion<ApiResponse>(HttpMethod.Post, () => URLs.AmpliarParquimetroURL, request);
        /// <summary>
        /// Paged with the same CurrentReg and RegsByPage pair as the other listings.
        /// </summary>
        public static Task<ApiResponse<MultasResponse>> ObtenerMultas(int offset, int count) => Peticion<ApiResponse<MultasResponse>>(HttpMethod.Get, () => URLs.ObtenerMultasURL, null, Parametros("CurrentReg", offset, "RegsByPage", count));
        public static Task<ApiResponse> AnularMulta(AnularMultaRequest request) => Peticion<ApiResponse>(HttpMethod.Post, () => URLs.AnularMultaURL, request);

        #endregion

        #region LOCALIZACION

        public static Task<ApiResponse<List<PaisResponse>>> ObtenerPaises() => Peticion<ApiResponse<List<PaisResponse>>>(HttpMethod.Get, () => URLs.ObtenerPaisesURL);
        /// <summary>
        /// Provinces need the country id, and cities need both the country and province ids.
        /// </summary>
        public static Task<ApiResponse<List<ProvinciaResponse>>> ObtenerProvincias(int idPais) => Peticion<ApiResponse<List<ProvinciaResponse>>>(HttpMethod.Get, () => URLs.ObtenerProvinciasURL, null, Parametros("CountryId", idPais));
        public static Task<ApiResponse<List<CiudadResponse>>> ObtenerCiudades(int idPais, int idProvincia) => Peticion<ApiResponse<List<CiudadResponse>>>(HttpMethod.Get, () => URLs.ObtenerCiudadesURL, null, Parametros("CountryId", idPais, "ProvinceId", idProvincia));

        /// <summary>
        /// Radio del mapa en km; 10 si el servidor no lo da
        /// </summary>
        public static async Task<int> ObtenerZoom()
        {
            // Goes through Peticion, so every failure arrives as Success false rather than as an
            // exception.
            var respuesta = await Peticion<ApiResponse<int>>(HttpMethod.Get, () => URLs.ObtenerZoomURL);
            // Any failure, whether network, token or server, yields 10, so the caller never sees
            // the error. A successful reply of 0 is returned as 0.
            return respuesta.Success ? respuesta.Data : 10;
        }

        #endregion

        #region CARGADORES

        /// <summary>
        /// CultureId is the current language's culture, or empty text when no language is set, and
        /// Parametros escapes it.
        /// </summary>
        public static Task<ApiResponse<string>> ObtenerFicheroCargadores() => Peticion<ApiResponse<string>>(HttpMethod.Get, () => URLs.ObtenerFicheroCargadoresURL, null, Parametros("CultureId", ModGlobal.IdiomaActual?.Cultura ?? ""));
        public static Task<ApiResponse<List<Dispositivo>>> ObtenerDispositivos(int idAparcamiento) => Peticion<ApiResponse<List<Dispositivo>>>(HttpMethod.Get, () => URLs.ObtenerDispositivosURL, null, Parametros("CarParkId", idAparcamiento));
        /// <summary>
        /// Parametros percent-escapes the device name, so for example a space becomes %20.
        /// </summary>
        public static Task<ApiResponse<Dispositivo>> ObtenerDispositivo(int idAparcamiento, string nombre) => Peticion<ApiResponse<Dispositivo>>(HttpMethod.Get, () => URLs.ObtenerDispositivoNombreURL, null, Parametros("CarParkId", idAparcamiento, "Name", nombre));
        public static Task<ApiResponse<TarifaCargadoresResponse>> ObtenerTarifaCargadores(int idAparcamiento) => Peticion<ApiResponse<TarifaCargadoresResponse>>(HttpMethod.Get, () => URLs.ObtenerTarifaCargadoresURL, null, Parametros("CarParkId", idAparcamiento));
        /// <summary>
        /// Each filter field becomes a query value: both dates in ISO form, OnlyUnfinished as
        /// "true" or "false", and the CurrentReg and Registers paging pair.
        /// </summary>
        public static Task<ApiResponse<List<Carga>>> ObtenerCargas(FiltroCargasRequest filtro) => Peticion<ApiResponse<List<Carga>>>(HttpMethod.Get, () => URLs.ObtenerCargasURL, null, Parametros("StartDate", filtro.FechaInicio, "EndDate", filtro.FechaFin, "OnlyUnfinished", filtro.Abiertas, "CurrentReg", filtro.RegistroActual, "Registers", filtro.Registros));
        public static Task<ApiResponse> CrearCarga(CrearCargaRequest request) => Peticion<ApiResponse>(HttpMethod.Post, () => URLs.CrearCargaURL, request);
        /// <summary>
        /// Stopping a charge is a PUT with a JSON body.
        /// </summary>
        public static Task<ApiResponse> PararCarga(PararCargaRequest request) => Peticion<ApiResponse>(HttpMethod.Put, () => URLs.PararCargaURL, request);

        #endregion

        #region PETICION

        /// <summary>
        /// Envía la petición con ApiRequest (con el token de la sesión, si lo hay) y devuelve el
        /// sobre del servidor, o un sobre de error si no llega
        /// </summary>
        private static async Task<T> Peticion<T>(HttpMethod verbo, Func<string> url, object cuerpo = null, Dictionary<string, object> parametros = null) where T : ApiResponse, new()
        {
            // Each failure path assigns this code, and the code after the try turns it into the
            // message.
            ResponseResults codigo;
            try
            {
                // A new ApiRequest is created for each call, and its object body type lets one
                // helper send any request model.
                var api = new ApiRequest<object, T>();
                // When there is no token, no header dictionary is sent at all. Otherwise the token
                // is sent as a Bearer header.
                var cabeceras = string.IsNullOrEmpty(ModGlobal.Token) ? null : new Dictionary<string, string> { { "Authorization", $"Bearer {ModGlobal.Token}" } };
                T respuesta;
                // GET and DELETE take no body. Any verb other than GET, POST or PUT falls through
                // to DELETE.
                if (verbo == HttpMethod.Get)
                    respuesta = await api.GetRequest(url(), parametros, cabeceras);
                else if (verbo == HttpMethod.Post)
                    respuesta = await api.PostRequest(url(), cuerpo, parametros, cabeceras);
                else if (verbo == HttpMethod.Put)
                    respuesta = await api.PutRequest(url(), cuerpo, parametros, cabeceras);
                else
                    respuesta = await api.DeleteRequest(url(), parametros, cabeceras);
                // A null reply from ApiRequest is not passed on as null but reported as
                // UNEXPECTED_ERROR.
                if (respuesta != null)
                    return respuesta;
                codigo = ResponseResults.UNEXPECTED_ERROR;
            }
            catch (ApiRequestException ex)
            {
                // StatusCode is text. A code starting with "401" or "403" means the token was
                // refused, and any other status counts as a server error.
                codigo = ex.StatusCode.StartsWith("401") || ex.StatusCode.StartsWith("403") ? ResponseResults.TOKEN_INCORRECT : ResponseResults.SERVER_ERROR;
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException || ex is WebException)
            {
                // Transport failures, including cancelled tasks, count as having no connection.
                codigo = ResponseResults.NO_CONNECTION;
            }
            catch (Exception)
            {
                // Any other exception becomes UNEXPECTED_ERROR, so nothing escapes from this
                // point.
                codigo = ResponseResults.UNEXPECTED_ERROR;
            }
            // TOKEN_INCORRECT maps to ERROR_TokenCaducado, SERVER_ERROR to ERROR_Servidor and
            // NO_CONNECTION to ERROR_Red. UNEXPECTED_ERROR falls through to ERROR_Comunicaciones.
            var mensaje = codigo == ResponseResults.TOKEN_INCORRECT ? Language.ERROR_TokenCaducado : codigo == ResponseResults.SERVER_ERROR ? Language.ERROR_Servidor : codigo == ResponseResults.NO_CONNECTION ? Language.ERROR_Red : Language.ERROR_Comunicaciones;
            // The new() constraint lets this build an error of the caller's exact response type.
            // Result carries the enum's numeric value, and Data is left unset.
            return new T { Success = false, Result = (int)codigo, ResultMessage = mensaje };
        }

        /// <summary>
        /// Pares clave, valor de la consulta; fechas en ISO sin zona y textos escapados, porque
        /// ApiRequest no codifica la URL
        /// </summary>
        private static Dictionary<string, object> Parametros(params object[] pares)
        {
            // Every value stored here is already a string, even though the dictionary type is
            // object.
            var parametros = new Dictionary<string, object>();
            // Reads the arguments two at a time: the even index is the key and the next index its
            // value. An odd count makes pares[i + 1] throw at the last key.
            for (int i = 0; i < pares.Length; i += 2)
            {
                var valor = pares[i + 1];
                // For example, ("SettingId", 5, "Value", true) gives SettingId "5" and Value
                // "true", and 3.5 becomes "3.5" whatever the device culture. A repeated key keeps
                // the later value, and a key that is not a string throws on the cast.
                parametros[(string)pares[i]] = valor is DateTime fecha ? fecha.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture)
                    : valor is bool b ? (b ? "true" : "false")
                    : valor is string texto ? Uri.EscapeDataString(texto)
                    : Convert.ToString(valor, CultureInfo.InvariantCulture);
            }
            return parametros;
        }

        #endregion
    }
}

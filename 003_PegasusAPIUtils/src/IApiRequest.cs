using System.Collections.Generic;
using System.Threading.Tasks;

namespace Pegasus.APIUtils
{
    /// <summary>
    /// Envoltório para realização de consultas HTTP no padrão REST.
    /// </summary>
    public interface IApiRequest<RequestT, ResponseT>
    {
        /// <summary>
        /// Realiza uma requisição do tipo GET na url informada.
        /// </summary>
        /// <param name="callURL">URL de chamada</param>
        /// <param name="parameters">Parâmetros informados, todos serão adicionados na url (QueryString).</param>
        /// <param name="headers">Headers informados.</param>
        Task<ResponseT> GetRequest(string callURL, Dictionary<string, object> parameters = null, Dictionary<string, string> headers = null);

        /// <summary>
        /// Realiza uma requisição do tipo POST na url informada.
        /// </summary>
        /// <param name="callURL">URL de chamada.</param>
        /// <param name="bodyData">Conteúdo a ser enviado na requisição.</param>
        /// <param name="parameters">Parâmetros informados, todos serão adicionados na url (QueryString).</param>
        /// <param name="headers">Headers informados.</param>
        Task<ResponseT> PostRequest(string callURL, RequestT bodyData, Dictionary<string, object> parameters = null, Dictionary<string, string> headers = null);

        /// <summary>
        /// Realiza uma requisição do tipo PUT na url informada.
        /// </summary>
        /// <param name="callURL">URL de chamada.</param>
        /// <param name="bodyData">Conteúdo a ser enviado na requisição.</param>
        /// <param name="parameters">Parâmetros informados.</param>
        /// <param name="headers">Headers informados.</param>
        Task<ResponseT> PutRequest(string callURL, RequestT bodyData, Dictionary<string, object> parameters = null, Dictionary<string, string> headers = null);

        /// <summary>
        /// Realiza uma requisição do tipo DELETE na url informada.
        /// </summary>
        /// <param name="callURL">URL de chamada.</param>
        /// <param name="parameters">Parâmetros informados ao método.</param>
        /// <param name="headers">Headers informados ao método.</param>
        Task<ResponseT> DeleteRequest(string callURL, Dictionary<string, object> parameters = null, Dictionary<string, string> headers = null);
    }
}

using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace Pegasus.APIUtils
{
    /// <summary>
    /// Envoltório para realização de consultas HTTP no padrão REST.
    /// </summary>
    /// <typeparam name="ResponseT">Entidade de resposta.</typeparam>
    public class ApiRequest<ResponseT> : ApiRequest<object, ResponseT>
    {        
        /// <summary>
        /// Construtor
        /// </summary>
        /// <param name="timeout">Timeout limite da requisição (em segundos) (padrão: 20 segundos).</param>
        public ApiRequest(double timeout=20) : base(timeout) { }
    }

    /// <summary>
    /// Envoltório para realização de consultas HTTP no padrão REST.
    /// </summary>
    /// <typeparam name="RequestT">Entidade de envio.</typeparam>
    /// <typeparam name="ResponseT">Entidade de resposta.</typeparam>
    public class ApiRequest<RequestT, ResponseT> : IApiRequest<RequestT, ResponseT>
    {        
        // Timeout definido na requisição.
        private readonly double timeout;

        /// <summary>
        /// Construtor
        /// </summary>
        /// <param name="timeout">Timeout limite da requisição (em segundos) (padrão: 20 segundos).</param>
        public ApiRequest(double timeout = 20)
        {
            // The value is read in seconds by TimeSpan.FromSeconds for every request. Zero or a
            // negative value makes the HttpClient Timeout setter throw.
            this.timeout = timeout;
        }

        /// <summary>
        /// Realiza uma requisição do tipo DELETE na url informada.
        /// </summary>
        /// <param name="callURL">URL de acesso.</param>
        /// <param name="parameters">Parâmetros informados ao método.</param>
        /// <param name="headers">Headers informados ao método.</param>
        public async Task<ResponseT> DeleteRequest(string callURL, Dictionary<string, object> parameters=null, Dictionary<string, string> headers=null)
        {
            // new Uri throws UriFormatException unless the result is an absolute URL.
            var url = new Uri(CreateURI(callURL, parameters));

            var retorno = default(ResponseT);

            // A new HttpClient is created and disposed for each call, so headers added to it never
            // leak into other requests. If the timeout expires, the await throws
            // TaskCanceledException.
            using (var httpClient = new HttpClient() { Timeout = TimeSpan.FromSeconds(timeout) })
            {
                AddHttpHeaders(httpClient, headers);

                // The response is disposed only after HandleResponse has finished reading its
                // body.
                using (var response = await httpClient.DeleteAsync(url))
                    retorno = await HandleResponse(response);
            }
            return retorno;
        }

        /// <summary>
        /// Realiza uma requisição do tipo GET na url informada.
        /// </summary>
        /// <param name="callURL">URL de acesso.</param>
        /// <param name="parameters">Parâmetros informados, todos serão adicionados na url (QueryString).</param>
        /// <param name="headers">Headers informados.</param>
        public async Task<ResponseT> GetRequest(string callURL, Dictionary<string, object> parameters = null, Dictionary<string, string> headers = null)
        {
             var url = new Uri(CreateURI(callURL, parameters));

            var retorno = default(ResponseT);

            using (var httpClient = new HttpClient() { Timeout = TimeSpan.FromSeconds(timeout) })
            {
                AddHttpHeaders(httpClient, headers);
    
                using (var response = await httpClient.GetAsync(url))
                    retorno = await HandleResponse(response);
            }
            return retorno;
        }

        /// <summary>
        /// Realiza uma requisição do tipo POST na url informada.
        /// </summary>
        /// <param name="callURL">URL de acesso.</param>
        /// <param name="bodyData">Conteúdo a ser enviado na requisição.</param>
        /// <param name="parameters">Parâmetros informados, todos serão adicionados na url (QueryString).</param>
        /// <param name="headers">Headers informados.</param>
        public async Task<ResponseT> PostRequest(string callURL, RequestT bodyData, Dictionary<string, object> parameters = null, Dictionary<string, string> headers = null)
        {
            var url = new Uri(CreateURI(callURL, parameters));

            var retorno = default(ResponseT);

            StringContent content = null;

            // A null body sends the request with no content at all. Properties that are null are
            // left out of the JSON instead of being sent as null.
            if (bodyData != null)
                content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(bodyData, Newtonsoft.Json.Formatting.None, new Newtonsoft.Json.JsonSerializerSettings { NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore }), Encoding.UTF8, "application/json");

            using (var httpClient = new HttpClient() { Timeout = TimeSpan.FromSeconds(timeout) })
            {
                // AddHttpHeaders already ignores null, so this check changes nothing.
                if (headers != null)
                    AddHttpHeaders(httpClient, headers);
                
               using (var response = await httpClient.PostAsync(url, content))
                    retorno = await HandleResponse(response);                
            }
            return retorno;
        }


        /// <summary>
        /// Realiza uma requisição do tipo PUT na url informada.
        /// </summary>
        /// <param name="callURL">URL de acesso.</param>
        /// <param name="bodyData">Conteúdo a ser enviado na requisição.</param>
        /// <param name="parameters">Parâmetros informados.</param>
        /// <param name="headers">Headers informados.</param>
        public async Task<ResponseT> PutRequest(string callURL, RequestT bodyData, Dictionary<string, object> parameters = null, Dictionary<string, string> headers = null)
        {

            var url = new Uri(CreateURI(callURL, parameters));

            var retorno = default(ResponseT);

            StringContent content = null;

            if (bodyData != null)
                content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(bodyData, Newtonsoft.Json.Formatting.None, new Newtonsoft.Json.JsonSerializerSettings { NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore }), Encoding.UTF8, "application/json");

            using (var httpClient = new HttpClient() { Timeout = TimeSpan.FromSeconds(timeout) })
            {
                if (headers != null)
                    AddHttpHeaders(httpClient, headers);
                  using (var response = await httpClient.PutAsync(url, content))
                    retorno = await HandleResponse(response);                
            }
            return retorno;
        }

        // Adiciona os headers informados
        private void AddHttpHeaders(HttpClient client, Dictionary<string, string> headers)
        {
            if(headers != null) 
                foreach (var header in headers)            
                    client.DefaultRequestHeaders.Add(header.Key, header.Value);            
        }

        // Cria o endpoint da requisição com QueryString.
        private string CreateURI(string callURL, Dictionary<string, object> parameters)
        {            
            string url = callURL;

            if (parameters != null && parameters.Count > 0)
            {
                // A callURL that already carries a query string gets a second '?' here. A null or
                // empty dictionary leaves the URL unchanged.
                url += "?";
                foreach (var queryParam in parameters)
                                  url += String.Format("{0}={1}&", queryParam.Key, queryParam.Value.ToString());
                
                // Drops the trailing '&' left by the loop. With {a=1, b=2} the string becomes
                // "url?a=1&b=2&" and then "url?a=1&b=2". Keys and values are not URL-encoded, so
                // callers must pass them already escaped. A null value throws
                // NullReferenceException on ToString().
                url = url.Substring(0, url.Length - 1);
            }


            return url;
        }

        // Lê a resposta da requisição.
        private async Task<ResponseT> HandleResponse(HttpResponseMessage response)
        {
            // IsSuccessStatusCode covers the whole 200–299 range, not only 200.
            if (response.IsSuccessStatusCode)
            {
                var resultContent = await response.Content.ReadAsStringAsync();
                // An empty or "null" body deserializes to default(ResponseT), so callers cannot
                // tell it apart from a real null result. Malformed JSON throws a Newtonsoft
                // exception, not ApiRequestException.
                return Newtonsoft.Json.JsonConvert.DeserializeObject<ResponseT>(resultContent);
            }
            else
            {
                // StatusCode joins the numeric code and the enum name, e.g. 404 becomes "404
                // NotFound". Any non-2xx reply lands here, and the response body is not read.
                throw new ApiRequestException($"Error código Http: {response.StatusCode.ToString()}") { StatusCode = $"{(int)response.StatusCode} {response.StatusCode.ToString()}" };
            }
        }
    }

    /// <summary>
    /// Exceção gerada quando retorna um status code diferente de 200.
    /// </summary>
    public class ApiRequestException : Exception
    {
        /// <summary>
        /// Código retornado pela requisição.
        /// </summary>
        public string StatusCode { get; set; }

        /// <summary>
        /// Construtor
        /// </summary>
        /// <param name="message">Mensagem de erro.</param>
        public ApiRequestException(string message) : base(message) { }
    }

}

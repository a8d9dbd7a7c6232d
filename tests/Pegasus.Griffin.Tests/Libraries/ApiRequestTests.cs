/*
 * Tests ApiRequest against a local HttpListener that echoes the method, path with query, X-Token
 * header, content type and body of each request as JSON. ApiRequest reads that reply into an Eco,
 * so each assertion checks what the client actually sent. One test covers GET, POST, PUT and
 * DELETE with query dictionaries, headers and JSON bodies. The other checks that a non-success
 * status raises ApiRequestException carrying the code.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Pegasus.APIUtils;
using Xunit;

namespace Pegasus.Griffin.Tests.Libraries
{
    public class ApiRequestTests
    {
        /// <summary>
        /// Request body type; the PUT test sets Alias and the POST test leaves it null.
        /// </summary>
        public class Matricula
        {
            public string Numero { get; set; }
            public string Alias { get; set; }
            public int Tipo { get; set; }
        }

        // What the listener received, sent back as the JSON reply.
        public class Eco
        {
            public string Metodo { get; set; }
            public string Url { get; set; }
            public string Token { get; set; }
            public string Tipo { get; set; }
            public string Cuerpo { get; set; }
        }

        [Fact]
        public async Task Requests_SendQueryHeadersAndJsonBody_AndReadTheJsonReply()
        {
            using var servidor = new Servidor(HttpStatusCode.OK);
            var api = new ApiRequest<Matricula, Eco>();
            var cabeceras = new Dictionary<string, string> { ["X-Token"] = "abc" };

            var get = await api.GetRequest(servidor.Url + "plates", new Dictionary<string, object> { ["user"] = 7, ["country"] = "ES" }, cabeceras);
            // Query entries appear in dictionary order as name=value pairs joined by &.
            Assert.Equal(("GET", "/plates?user=7&country=ES", "abc"), (get.Metodo, get.Url, get.Token));

            var post = await api.PostRequest(servidor.Url + "plates", new Matricula { Numero = "1234ABC", Tipo = 2 }, null, cabeceras);
            // Alias is null and is left out of the JSON body; the body is sent as UTF-8 JSON.
            Assert.Equal(("POST", "/plates", "abc", "application/json; charset=utf-8", "{\"Numero\":\"1234ABC\",\"Tipo\":2}"),
                (post.Metodo, post.Url, post.Token, post.Tipo, post.Cuerpo));

            var put = await api.PutRequest(servidor.Url + "plates/5", new Matricula { Numero = "1234ABC", Alias = "Coche", Tipo = 1 }, new Dictionary<string, object> { ["force"] = true });
            // The true value is written as "True", and with no headers passed the Token echo is
            // null.
            Assert.Equal(("PUT", "/plates/5?force=True", null, "{\"Numero\":\"1234ABC\",\"Alias\":\"Coche\",\"Tipo\":1}"),
                (put.Metodo, put.Url, put.Token, put.Cuerpo));

            var delete = await api.DeleteRequest(servidor.Url + "plates/5", null, cabeceras);
            Assert.Equal(("DELETE", "/plates/5", "abc"), (delete.Metodo, delete.Url, delete.Token));
        }

        [Fact]
        public async Task NonSuccessReply_RaisesApiRequestExceptionWithStatusCode()
        {
            using var servidor = new Servidor(HttpStatusCode.NotFound);

            // The single-type-argument ApiRequest is used when no request body type is needed.
            var ex = await Assert.ThrowsAsync<ApiRequestException>(() => new ApiRequest<Eco>().GetRequest(servidor.Url + "missing"));

            // StatusCode holds the numeric code followed by the enum name.
            Assert.Equal("404 NotFound", ex.StatusCode);
        }

        // A listener on a free 127.0.0.1 port that answers every request with the given status and an Eco.
        private sealed class Servidor : IDisposable
        {
            private readonly HttpListener listener = new HttpListener();
            public string Url { get; }

            public Servidor(HttpStatusCode estado)
            {
                // Binding to port 0 lets the system pick a free port; the probe is stopped so
                // HttpListener can use that port.
                var sonda = new TcpListener(IPAddress.Loopback, 0);
                sonda.Start();
                Url = $"http://127.0.0.1:{((IPEndPoint)sonda.LocalEndpoint).Port}/";
                sonda.Stop();
                listener.Prefixes.Add(Url);
                listener.Start();
                // Serves requests in the background for the life of the test; nothing awaits this
                // task.
                _ = Task.Run(async () =>
                {
                    while (true)
                    {
                        HttpListenerContext ctx;
                        // Once Dispose closes the listener, GetContextAsync throws and the loop
                        // ends.
                        try { ctx = await listener.GetContextAsync(); } catch (Exception) { return; }
                        var eco = new Eco
                        {
                            Metodo = ctx.Request.HttpMethod,
                            Url = ctx.Request.Url.PathAndQuery,
                            Token = ctx.Request.Headers["X-Token"],
                            Tipo = ctx.Request.ContentType,
                            Cuerpo = new StreamReader(ctx.Request.InputStream).ReadToEnd()
                        };
                        var bytes = Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(eco));
                        ctx.Response.StatusCode = (int)estado;
                        ctx.Response.ContentType = "application/json";
                        ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                        // Closing the response sends it; the client waits until then.
                        ctx.Response.Close();
                    }
                });
            }

            public void Dispose() => listener.Close();
        }
    }
}

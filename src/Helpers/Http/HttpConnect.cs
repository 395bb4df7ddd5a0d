/*
 * Sends JSON requests to the configured web service over one shared HttpClient and turns the
 * replies into typed results or exceptions. ConnectWsAsync posts the bare serialized object and
 * deserializes the reply body directly. ConnectFlexWsAsync wraps the call in an sJson envelope,
 * posts it to a page's .wso endpoint, and unwraps an HttpConnectResponse whose Json string holds
 * the payload. ConfigHttpConnect must be set before either call, or an HttpConnectException is
 * thrown. ValidarSessionAsync is a Flex call to login/AutenticarSession.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net.Http.Headers;

namespace LibraryFlex.Helpers.Http
{
    public class HttpConnect : IHttpConnect
    {
        public string Session { get; set; }

        /// <summary>
        /// One client is reused for every request, so its default headers are shared state: an
        /// Authorization value set by one call remains for later calls on this instance.
        /// </summary>
        private readonly HttpClient Http = new HttpClient();

        public HttpConnect()
        {

        }

        public ConfigHttpConnect ConfigHttpConnect { get; set; }

        /// <summary>
        /// Conexão com os Web Services da raiz do serviço (UrlWebService + funcao + /JSON/); o corpo é o objeto serializado, sem envelope.
        /// </summary>
        /// <param name="funcao">Ex: login</param>
        /// <param name="data">Objeto enviado como JSON</param>
        /// <returns></returns>
        public async Task<T> ConnectWsAsync<T>(string funcao, object data = null)
        {
            if (ConfigHttpConnect != null)
            {
                // This is plain concatenation, so UrlWebService must end with its own slash: base
                // "X/" with funcao "login" gives "X/login/JSON/".
                var uri = new Uri(ConfigHttpConnect.UrlWebService + funcao + "/JSON/");

                var content = PrepareContent(data);

                var response = await HttpRequestWsAsync<T>(uri, content);

                return response;
            }
            else
            {
                throw new HttpConnectException("É necessário configurar o ConfigHttpConnect");
            }
        }

        /// <summary>
        /// Conexão com os Web Services de página (UrlWebService + page + .wso/CallWebService/JSON/), enviando a Session quando houver.
        /// </summary>
        /// <param name="page">Ex: login</param>
        /// <param name="function">Ex: AutenticarSession</param>
        /// <param name="data">Objeto enviado como parâmetros</param>
        /// <returns></returns>
        public async Task<T> ConnectFlexWsAsync<T>(string page, string function, object data = null)
        {
            if (ConfigHttpConnect == null)
            {
                throw new HttpConnectException("É necessário configurar o ConfigHttpConnect");
            }

            // With UrlWebService "X/" and page "login", the URI is
            // "X/login.wso/CallWebService/JSON/".
            var uri = new Uri(ConfigHttpConnect.UrlWebService + page + ".wso" + "/CallWebService/JSON/");

            var cliente = ConfigHttpConnect.cliente;

            var content = PrepareContent(function, cliente, data);

            var response = await HttpRequestAsync<T>(uri, content);

            return response;
        }

        public async Task<T> HttpRequestAsync<T>(Uri uri, StringContent content)
        {
            // The token is set on the shared default headers, not on the request. It is cleared
            // when Session is null or empty; otherwise it stays in place for later
            // HttpRequestWsAsync calls too.
            Http.DefaultRequestHeaders.Authorization = !String.IsNullOrEmpty(Session) ? new AuthenticationHeaderValue("Bearer", Session) : null;
            var request = new HttpRequestMessage(HttpMethod.Get, uri);

            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            // A GET to the same URI is awaited and its reply is discarded; only the POST below
            // supplies the result.
            await Http.SendAsync(request);

            HttpResponseMessage response = await Http.PostAsync(uri, content);

            // HttpStatusError always throws, so any status other than 200 ends the call here with
            // a generic HttpConnectException.
            if (response.StatusCode != HttpStatusCode.OK)
            {
                HttpStatusError(response.StatusCode);
            }

            HttpConnectResponse resultResponse = JsonConvert.DeserializeObject<HttpConnectResponse>(await response.Content.ReadAsStringAsync());

            T result;
            // A payload of exactly "{}" builds T with Activator instead, so T needs a public
            // parameterless constructor; for a value type such as int the result is 0.
            if (resultResponse.Json != "{}")
            {
                result = JsonConvert.DeserializeObject<T>(resultResponse.Json);
            }
            else
            {
                result = (T)Activator.CreateInstance(typeof(T));
            }

            // Errors are checked only after the payload is parsed, so a reply carrying both data
            // and errors still throws, and only the first error is reported.
            if (resultResponse.Errors.Count > 0)
            {
                throw new WebServiceException(resultResponse.Errors[0]);
            }

            return result;
        }

        public async Task<T> HttpRequestWsAsync<T>(Uri uri, StringContent content)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, uri);

            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            await Http.SendAsync(request);

            HttpResponseMessage response = await Http.PostAsync(uri, content);

            if (response.StatusCode != HttpStatusCode.OK)
            {
                HttpStatusError(response.StatusCode);
            }
            // There is no envelope on this path: the whole body is deserialized straight into T,
            // and no error list is checked.
            var result = JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());

            return result;
        }

        public void HttpStatusError(HttpStatusCode statusCode)
        {
            // The status code is ignored, so every failure carries the same default message.
            throw new HttpConnectException();
        }

        /// <summary>
        /// parametros holds data serialized as a JSON string nested inside the envelope, not as an
        /// object.
        /// </summary>
        public StringContent PrepareContent(string function, string cliente, object data = null)
        {
            // Because data is encoded twice, {session:"a"} ends up as
            // "parametros":"{\"session\":\"a\"}" inside {"sJson":{...}}, and versao is always "1".
            var content = new StringContent(new JObject
            {
                {"sJson", new JObject {
                    {"funcao", function },
                    {"versao", "1" },
                    {"parametros", JsonConvert.SerializeObject(data) },
                    {"cliente", cliente }
                }}
            }.ToString(Formatting.None), System.Text.Encoding.UTF8, "application/json");

            return content;
        }

        public StringContent PrepareContent(object data)
        {

            // Null data serializes to the text null, which becomes the request body.
            var content = new StringContent(JsonConvert.SerializeObject(data), System.Text.Encoding.UTF8, "application/json");

            return content;
        }

        public async Task<int> ValidarSessionAsync(string session)
        {
            var login = new JObject
            {
               {"session", session }
            };

            // The int comes from the envelope's Json, so a "{}" payload yields 0.
            return await ConnectFlexWsAsync<int>("login", "AutenticarSession", login);
        }
    }
}

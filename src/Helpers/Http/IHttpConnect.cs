/*
 * This is the contract HttpConnect implements. HttpRequestWsAsync and the single-argument
 * PrepareContent are not part of it, so through this interface the unwrapped endpoint is reached
 * only via ConnectWsAsync.
 */
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace LibraryFlex.Helpers.Http
{
    public interface IHttpConnect
    {
        ConfigHttpConnect ConfigHttpConnect { get; set; }
        Task<T> ConnectFlexWsAsync<T>(string page, string function, object data = null);
        /// <summary>
        /// funcao is the path segment before "/JSON/".
        /// </summary>
        Task<T> ConnectWsAsync<T>(string funcao, object data = null);
        Task<T> HttpRequestAsync<T>(System.Uri uri, StringContent content);
        /// <summary>
        /// HttpConnect's implementation throws for any status code given.
        /// </summary>
        void HttpStatusError(HttpStatusCode statusCode);
        StringContent PrepareContent(string function, string cliente, object data = null);
        Task<int> ValidarSessionAsync(string session);
    }
}

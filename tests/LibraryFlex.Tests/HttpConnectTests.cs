using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using LibraryFlex.Helpers.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LibraryFlex.Tests
{
    /// <summary>
    /// Each test runs against its own stand-in server (stubs/FlexServer) with the user maria:segredo.
    /// </summary>
    public class HttpConnectTests : IDisposable
    {
        private readonly FlexServer.Server Server;
        private readonly HttpConnect Connect;

        public HttpConnectTests()
        {
            // Binding to port 0 lets the system pick a free port; the probe is stopped so the
            // server's HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var prefix = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();

            Server = new FlexServer.Server(prefix, new[] { "maria:segredo" });
            Server.Start();
            Connect = new HttpConnect
            {
                ConfigHttpConnect = new ConfigHttpConnect { UrlWebService = prefix, cliente = "cliente-teste" }
            };
        }

        public void Dispose() => Server.Stop();

        /// <summary>
        /// The server's session set only grows, so each successful login adds one more valid
        /// session.
        /// </summary>
        private Task<JObject> Login(string senha) =>
            Connect.ConnectWsAsync<JObject>("login", new { usuario = "maria", senha });

        [Fact]
        public async Task WithoutConfigHttpConnectBothCallsThrow()
        {
            var connect = new HttpConnect();

            var ws = await Assert.ThrowsAsync<HttpConnectException>(() => connect.ConnectWsAsync<JObject>("login"));
            var flex = await Assert.ThrowsAsync<HttpConnectException>(() => connect.ConnectFlexWsAsync<int>("login", "AutenticarSession"));

            Assert.Equal("É necessário configurar o ConfigHttpConnect", ws.DisplayMessage);
            Assert.Equal("É necessário configurar o ConfigHttpConnect", flex.DisplayMessage);
        }

        [Fact]
        public async Task RootLoginReturnsSessionAndNon200ThrowsConnectionMessage()
        {
            var login = await Login("segredo");
            Assert.False(string.IsNullOrEmpty((string)login["session"]));

            // The server answers a wrong password with 401 and no body, which surfaces as the
            // default HttpConnectException message.
            var error = await Assert.ThrowsAsync<HttpConnectException>(() => Login("errada"));
            Assert.Equal(new HttpConnectException().DisplayMessage, error.DisplayMessage);
        }

        [Fact]
        public async Task ValidarSessionSendsBearerAndClienteAndReadsJson()
        {
            var session = (string)(await Login("segredo"))["session"];
            // The server writes its request line to Console, so output is captured here and
            // restored in the finally block, even if an assertion throws.
            var log = new StringWriter();
            var output = Console.Out;
            Console.SetOut(log);

            Connect.Session = session;
            try
            {
                Assert.Equal(1, await Connect.ValidarSessionAsync(session));
                // A session the server never issued is answered with "0".
                Assert.Equal(0, await Connect.ValidarSessionAsync("nunca-emitida"));
            }
            finally
            {
                Console.SetOut(output);
            }

            // The logged line is method, path, Authorization header and the sJson cliente, so it
            // shows the Bearer token and the configured cliente were sent.
            Assert.Contains($"POST /login.wso/CallWebService/JSON/ Bearer {session} cliente-teste", log.ToString());
        }

        [Fact]
        public async Task FirstServerErrorThrowsWebServiceException()
        {
            // The server has no pedido/Listar function, so it answers with one aErrors entry,
            // whose sTexto becomes the DisplayMessage.
            var error = await Assert.ThrowsAsync<WebServiceException>(() => Connect.ConnectFlexWsAsync<JObject>("pedido", "Listar"));

            Assert.Equal("Função pedido/Listar não encontrada", error.DisplayMessage);
        }
    }
}

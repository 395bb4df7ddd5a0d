// Stand-in for the web-service server that HttpConnect calls. It serves only the root login and the
// page function login/AutenticarSession, and computes every answer from the request.
// Start: dotnet run --project stubs/FlexServer -- <prefix> <usuario:senha>...
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FlexServer
{
    public class Server
    {
        private const string PageService = ".wso/CallWebService/JSON/";

        private readonly HttpListener Listener = new HttpListener();
        private readonly string BasePath;
        private readonly Dictionary<string, string> Users;
        private readonly HashSet<string> Sessions = new HashSet<string>();

        public Server(string prefix, IEnumerable<string> users)
        {
            Listener.Prefixes.Add(prefix);
            BasePath = new Uri(prefix).AbsolutePath;
            Users = users.Select(u => u.Split(':', 2)).ToDictionary(u => u[0], u => u[1]);
        }

        public static void Main(string[] args)
        {
            new Server(args[0], args.Skip(1)).Start();
            Console.WriteLine("Listening on " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            Listener.Start();
            Task.Run(Serve);
        }

        public void Stop() => Listener.Close();

        private async Task Serve()
        {
            while (Listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await Listener.GetContextAsync();
                }
                catch (Exception) when (!Listener.IsListening)
                {
                    return;
                }
                var response = context.Response;
                try
                {
                    var body = Handle(context.Request, response);
                    if (body != null)
                    {
                        var bytes = System.Text.Encoding.UTF8.GetBytes(body.ToString(Formatting.None));
                        response.ContentType = "application/json; charset=utf-8";
                        response.ContentLength64 = bytes.Length;
                        response.OutputStream.Write(bytes, 0, bytes.Length);
                    }
                }
                catch (JsonException)
                {
                    response.StatusCode = 400;
                    response.ContentLength64 = 0;
                }
                response.Close();
            }
        }

        /// <summary>
        /// Returns the JSON body of a 200 answer, or null after setting another status.
        /// </summary>
        private JObject Handle(HttpListenerRequest request, HttpListenerResponse response)
        {
            var path = request.Url.AbsolutePath.Substring(BasePath.Length);
            var text = new StreamReader(request.InputStream).ReadToEnd();
            var sJson = request.HttpMethod == "POST" && path.EndsWith(PageService) ? JObject.Parse(text)["sJson"] : null;
            Console.WriteLine(string.Join(" ", new[] { request.HttpMethod, request.Url.AbsolutePath, request.Headers["Authorization"], (string)sJson?["cliente"] }.Where(s => !string.IsNullOrEmpty(s))));

            if (request.HttpMethod != "POST")
            {
                return Status(405);
            }
            if (path == "login/JSON/")
            {
                var login = JObject.Parse(text);
                if (!Users.TryGetValue((string)login["usuario"] ?? "", out var senha) || senha != (string)login["senha"])
                {
                    return Status(401);
                }
                var session = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
                Sessions.Add(session);
                return new JObject { { "session", session } };
            }
            if (sJson == null)
            {
                return Status(404);
            }

            var page = path.Substring(0, path.Length - PageService.Length);
            var funcao = (string)sJson["funcao"];
            if (page == "login" && funcao == "AutenticarSession")
            {
                var parametros = JObject.Parse((string)sJson["parametros"]);
                var valid = Sessions.Contains((string)parametros["session"] ?? "");
                return new JObject { { "json", valid ? "1" : "0" }, { "aErrors", new JArray() } };
            }
            return new JObject
            {
                { "json", "{}" },
                { "aErrors", new JArray { new JObject { { "sTexto", $"Função {page}/{funcao} não encontrada" } } } }
            };

            JObject Status(int code)
            {
                response.StatusCode = code;
                response.ContentLength64 = 0;
                return null;
            }
        }
    }
}

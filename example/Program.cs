// Example: a program that logs in to its web-service server through HttpConnect and validates the session.
// Usage: dotnet run --project example -- <UrlWebService> <usuario> <senha>
using System;
using LibraryFlex.Exception;
using LibraryFlex.Helpers.Http;
using Newtonsoft.Json.Linq;

var connect = new HttpConnect
{
    ConfigHttpConnect = new ConfigHttpConnect { UrlWebService = args[0], cliente = "example" }
};

try
{
    var login = await connect.ConnectWsAsync<JObject>("login", new { usuario = args[1], senha = args[2] });
    var session = (string)login["session"];
    Console.WriteLine("Session: " + session);

    connect.Session = session;
    Console.WriteLine("ValidarSessionAsync: " + await connect.ValidarSessionAsync(session));
}
catch (ExceptionBase e)
{
    Console.WriteLine(e.DisplayMessage);
    return 1;
}
return 0;

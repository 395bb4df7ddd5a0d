/*
 * HttpConnect throws this when it is not configured or a reply is not HTTP 200; the parameterless
 * form carries a generic try-again-later message.
 */
using LibraryFlex.Exception;

namespace LibraryFlex.Helpers.Http
{
    public class HttpConnectException : ExceptionBase
    {
        public HttpConnectException()
        {
            DisplayMessage = "Não foi possível conectar com o servidor.\nPor favor tente novamente mais tarde.";
        }

        public HttpConnectException(string message)
        {
            DisplayMessage = message;
        }
    }
}

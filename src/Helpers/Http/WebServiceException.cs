/*
 * Raised when the Flex envelope reports errors; the ErrorModel constructor copies only Texto into
 * DisplayMessage, and the error's number, line and caption are not kept.
 */
using LibraryFlex.Exception;

namespace LibraryFlex.Helpers.Http
{
    public class WebServiceException : ExceptionBase
    {
        public WebServiceException()
        {
            DisplayMessage = "Erro não identificado.";
        }

        public WebServiceException(string message)
        {
            DisplayMessage = message;
        }

        public WebServiceException(ErrorModel error)
        {
            DisplayMessage = error.Texto;
        }
    }
}

/*
 * Settings HttpConnect reads: the base URL prefix and the cliente value sent in each envelope.
 */
namespace LibraryFlex.Helpers.Http
{
    public class ConfigHttpConnect
    {
        public string UrlWebService { get; set; }

        public string cliente { get; set; }
    }
}

/*
 * Holds app ID, country code, language code and phase strings as one result.
 */
namespace Zenletia.Model
{
    public class LineSystemInfoResultMessage
    {
        public string appId { get; set; }

        public string countryCode { get; set; }

        public string languageCode { get; set; }

        public string phase { get; set; }
    }
}

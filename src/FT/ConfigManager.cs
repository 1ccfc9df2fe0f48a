/*
 * Reads two appSettings values on each access; a missing key gives null.
 */
using System.Configuration;

namespace FT.GenericBL
{
    public class ConfigManager
    {
        public static string WAVE_API_KEY
        {
            get { return ConfigurationManager.AppSettings["WAVE_API_KEY"]; }
        }

        public static string ALLOWED_DBIP
        {
            get { return ConfigurationManager.AppSettings["ALLOWED_DBIP"]; }
        }
    }
}

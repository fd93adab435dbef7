using System.Configuration;

namespace Valsabex.Core.Common.Configuration
{
    /// <summary>
    /// Odczyt ustawień programu z sekcji appSettings jego pliku konfiguracyjnego.
    /// </summary>
    public static class Config
    {
        /// <summary>
        /// Wartość wymaganego ustawienia; gdy go brak, rzuca <see cref="ConfigurationErrorsException"/>.
        /// </summary>
        public static string GetValue(string pKey)
        {
            return GetValue(pKey, true);
        }

        /// <summary>
        /// Wartość ustawienia; gdy go brak, rzuca wyjątek (pRequired) albo zwraca null.
        /// </summary>
        public static string GetValue(string pKey, bool pRequired)
        {
            string myValue = ConfigurationManager.AppSettings[pKey];
            if (myValue == null && pRequired)
                throw new ConfigurationErrorsException(string.Format("Brak ustawienia '{0}' w appSettings.", pKey));
            return myValue;
        }

        /// <summary>
        /// Wartość ustawienia albo pDefault, gdy go brak.
        /// </summary>
        public static string GetValue(string pKey, string pDefault)
        {
            return GetValue(pKey, false) ?? pDefault;
        }
    }
}

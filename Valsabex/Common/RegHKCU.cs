/*
 * Keeps per-user settings in the registry under HKCU\Software\<product name>, with an optional
 * section subkey. A null or empty section addresses the application key itself. Reads, listing and
 * deletes open keys without creating them and tolerate a missing key. SaveSetting creates the key
 * path as needed.
 */
using System.Windows.Forms;
using Microsoft.Win32;

namespace Valsabex.Common
{
    /// <summary>
    /// Ustawienia w rejestrze HKCU, w kluczu aplikacji (Software\&lt;ProductName&gt;\&lt;sekcja&gt;).
    /// </summary>
    public class RegHKCU
    {
        private readonly string m_AppKey;

        public RegHKCU()
        {
            // The product name is read once, when the instance is constructed.
            m_AppKey = "Software\\" + Application.ProductName;
        }

        private string KeyPath(string pSection)
        {
            return string.IsNullOrEmpty(pSection) ? m_AppKey : m_AppKey + "\\" + pSection;
        }

        public string GetSetting(string pSection, string pName, string pDefault)
        {
            using (RegistryKey myKey = Registry.CurrentUser.OpenSubKey(KeyPath(pSection)))
            {
                object myValue = myKey?.GetValue(pName);
                // Any stored kind is returned as text, so a DWORD 5 reads as "5".
                return myValue == null ? pDefault : myValue.ToString();
            }
        }

        public void SaveSetting(string pSection, string pName, string pValue)
        {
            using (RegistryKey myKey = Registry.CurrentUser.CreateSubKey(KeyPath(pSection)))
            {
                // null is written as "", so a later read returns "" rather than pDefault.
                myKey.SetValue(pName, pValue ?? "");
            }
        }

        /// <summary>
        /// Podklucze sekcji albo null, gdy sekcji brak.
        /// </summary>
        public string[] GetSubKeys(string pSection)
        {
            using (RegistryKey myKey = Registry.CurrentUser.OpenSubKey(KeyPath(pSection)))
            {
                return myKey?.GetSubKeyNames();
            }
        }

        public void DeleteValue(string pSection, string pName)
        {
            // Opened writable, which DeleteValue needs; a missing key skips the delete.
            using (RegistryKey myKey = Registry.CurrentUser.OpenSubKey(KeyPath(pSection), true))
            {
                // false: deleting a value that is not present does nothing.
                myKey?.DeleteValue(pName, false);
            }
        }
    }
}

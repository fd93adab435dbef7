using System;
using System.IO;
using Microsoft.Win32;

namespace Valsabex.Common
{
    /// <summary>
    /// Údaje o systému a stroji; čeho stroj nemá, vrací prázdný řetězec.
    /// </summary>
    public static class OsInfo
    {
        public static string GetOSVersion()
        {
            return Environment.OSVersion.VersionString;
        }

        /// <summary>
        /// ProductId Windows z registru, jinde machine-id systému.
        /// </summary>
        public static string ProductId =>
            Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ProductId", null) as string
            ?? ReadFile("/etc/machine-id");

        public static string MotherboardSerial => ReadFile("/sys/class/dmi/id/board_serial");

        public static string ProcessorId => Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER") ?? "";

        private static string ReadFile(string pPath)
        {
            try
            {
                return File.Exists(pPath) ? File.ReadAllText(pPath).Trim() : "";
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}

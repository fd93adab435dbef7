/*
 * Picks the full or light update package from a remote key-value configuration and checks the
 * downloaded package files by MD5. InitVersionConfig fills the version, path, MD5 and setup-type
 * fields from the downloaded text. PreparePathInfos turns the chosen comma-separated path and hash
 * lists into FullPathInfo. CheckLocalSetupMD5 then hashes each matching file in SetupDownloadPath.
 * LocalVersion is left null here, which makes both Is…Needed properties true until something
 * assigns it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Security.Cryptography;
using Valsabex.Core.Common.Configuration;
using Valsabex.Common;
using System.Net;
namespace SyvoTor
{
    internal class UpdateInfo
    {
        internal Version LocalVersion;
        internal Version FullVersion;
        internal string FullPath;
        internal string FullMD5;
        internal Dictionary<string, ItemInfo> FullPathInfo;
        internal Version LightVersion;
        internal string LightPath;
        internal string LightMD5;
        internal string ConfigString;
        internal string SetupDownloadPath;
        internal string ApplicationFile;
        internal UpdateType SetupType;
        public UpdateInfo()
        {
            FullPathInfo = new Dictionary<string, ItemInfo>();
            ApplicationFile = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), Config.GetValue(stringtable.rsLauncher));
            // CommonApplicationData is a machine-wide folder, so every user of the machine shares
            // the downloaded package files.
            SetupDownloadPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Config.GetValue(stringtable.rsPackage));
            SetupType = UpdateType.Setup;
        }
        internal enum UpdateType
        {
            Setup,
            Copy
        }
        public void InitVersionConfig()
        {
            // The HKCU setting falls back to an empty string when it is absent, and the value is
            // sent both as a request header and as a query parameter.
            string ticket = new RegHKCU().GetSetting("", stringtable.rsTicketName,"");
            var downloader = new WebClient();
            downloader.Headers.Add(stringtable.rsTicketName,ticket);
            downloader.QueryString.Add(stringtable.rsTicketName, ticket);
            ConfigString = downloader.DownloadString(Config.GetValue(stringtable.rsConfig));
            StringDic dic = new StringDic(ConfigString);
            // The full-package keys are always read, and new Version throws if the text is not a
            // valid version; the light keys are optional, so LightVersion stays null when they are
            // missing.
            FullVersion = new Version(dic[stringtable.rsFullVersion]);
            FullPath = dic[stringtable.rsFullPath];
            FullMD5 = dic[stringtable.rsFullMD5];
            if (dic.ContainsKey(stringtable.rsLightVersion))
            {
                LightVersion = new Version(dic[stringtable.rsLightVersion]);
                LightPath = dic[stringtable.rsLightPath];
                LightMD5 = dic[stringtable.rsLightMD5];
            }
            // Copy is chosen only when the key exists and its value equals the expected text;
            // otherwise the Setup default from the constructor stays.
            if (dic.ContainsKey(stringtable.rsSetTypeName) && dic[stringtable.rsSetTypeName] == stringtable.rsSetTypeValue)
            {
                SetupType = UpdateType.Copy;
            }
        }
        public void PreparePathInfos()
        {
            // Paths and hashes pair up by position: "a.exe,b.cab" with "h1,h2" gives two entries.
            // A shorter hash list throws IndexOutOfRangeException, and a repeated path (including
            // a second call) makes Add throw.
            string[] pathArr = IsUpdateFullNeeded ? FullPath.Split(',') : LightPath.Split(',');
            string[] md5Arr = IsUpdateFullNeeded ? FullMD5.Split(',') : LightMD5.Split(',');
            for (int i = 0; i < pathArr.Length; i++)
            {
                FullPathInfo.Add(pathArr[i], new ItemInfo(md5Arr[i]));
            }
        }
        public bool IsUpdateFullNeeded
        {
            get
            {
                return LocalVersion == null || LocalVersion < FullVersion;
            }
        }
        public bool IsUpdateLightNeeded
        {
            get
            {
                // When LightVersion is null, Version's < operator returns false for a non-null
                // LocalVersion, so no light update is reported.
                return LocalVersion == null || LocalVersion < LightVersion;
            }
        }
        public string WebSetupFile
        {
            get
            {
                return IsUpdateFullNeeded ? FullPath : LightPath;
            }
        }
        public string WebSetupMD5
        {
            get
            {
                return IsUpdateFullNeeded ? FullMD5 : LightMD5;
            }
        }
        public string WebSetupFileName
        {
            get
            {
                return Path.GetFileName(WebSetupFile);
            }
        }
        public string LocalSetupFilePath
        {
            get
            {
                return Path.Combine(SetupDownloadPath, WebSetupFileName);
            }
        }
        public bool CheckLocalSetupMD5()
        {
            foreach (KeyValuePair<string, ItemInfo> kvp in FullPathInfo)
            {
                // Only the file name of each key is used, so all files are expected directly in
                // SetupDownloadPath; a missing file throws from GetFileMD5. An empty FullPathInfo
                // yields true.
                string strMd5 = GetFileMD5(Path.Combine(SetupDownloadPath, Path.GetFileName(kvp.Key)));
                if (!String.Equals(kvp.Value.MD5, strMd5, StringComparison.InvariantCultureIgnoreCase))
                    return false;
            }
            return true;
        }
        private string GetFileMD5(string pFileName)
        {
            MD5CryptoServiceProvider ser = new MD5CryptoServiceProvider();
            // FileShare.ReadWrite lets hashing proceed while another handle still has the file
            // open for writing; the last argument is the buffer size in bytes.
            FileStream file = new FileStream(pFileName, FileMode.Open, System.IO.FileAccess.Read, FileShare.ReadWrite, 1200000);
            byte[] bytes = ser.ComputeHash(file);
            file.Close();
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < bytes.Length; i++)
            {
                // "x2" emits two lowercase hex digits per byte, so the 16-byte MD5 becomes 32
                // characters, which is why the comparison above ignores case.
                sb.Append(bytes[i].ToString("x2")); 
            }
            return sb.ToString();
        }
        public class ItemInfo
        {
            /// <summary>
            /// Holds the expected hash for one package file, with IsDownloaded starting as false.
            /// </summary>
            public ItemInfo(string pMD5)
            {
                MD5 = pMD5;
                IsDownloaded = false;
            }
            public string MD5 { get; private set; }
            public bool IsDownloaded { get; set; }
        }
    }
}

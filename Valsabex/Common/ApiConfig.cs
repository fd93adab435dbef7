using System.Collections.Generic;
using System.Linq;
using Valsabex.Core.Common.Configuration;

namespace Valsabex.Common
{
    /// <summary>
    /// Represents programs api configuration.
    /// </summary>
    public static class ApiConfig
    {
        private static Dictionary<string, string> configDictionary = new Dictionary<string, string>();

        private static string _osVersion;

        /// <summary>
        /// Initializes the specified dictionary.
        /// </summary>
        /// <param name="dic">The Api data dictionary.</param>
        public static void Init(Dictionary<string, string> dic)
        {
            configDictionary = ChangeAddressDicForOs(dic);
        }

        /// <summary>
        /// Clears this instance.
        /// </summary>
        public static void Clear()
        {
            configDictionary = new Dictionary<string, string>();
        }

        private static Dictionary<string, string> ChangeAddressDicForOs(Dictionary<string, string> dic)
        {
            Dictionary<string, string> newDic = new Dictionary<string, string>();

            foreach (KeyValuePair<string, string> pair in dic)
                newDic.Add(pair.Key, ReplaceIfXp(pair.Value));

            return newDic;
        }

        /// <summary>
        /// Gets the multi RN API URL.
        /// </summary>
        /// <value>
        /// The multi rn API URL.
        /// </value>
        public static string MultiRnApiUrl => GetEntryFromConfig("MultiRnApiUrl");

        private static string GetEntryFromConfig(string key)
        {
            if (configDictionary.Keys.Contains(key))
                return configDictionary[key];

            return string.Empty;
        }

        /// <summary>
        /// Gets the log API URL.
        /// </summary>
        /// <value>
        /// The log API URL.
        /// </value>
        public static string LogApiUrl => GetEntryFromConfig("LogApiUrl");

        /// <summary>
        /// Gets the FMD single pack service URL.
        /// </summary>
        /// <value>
        /// The FMD single pack service URL.
        /// </value>
        public static string FmdSinglePackServiceUrl => GetEntryFromConfig("FmdSinglePackServiceUrl");

        /// <summary>
        /// Gets the FMD support service URL.
        /// </summary>
        /// <value>
        /// The FMD support service URL.
        /// </value>
        public static string FmdSupportServiceUrl => GetEntryFromConfig("FmdSupportServiceUrl");

        /// <summary>
        /// Gets the FMD mixed bulk service URL.
        /// </summary>
        /// <value>
        /// The FMD mixed bulk service URL.
        /// </value>
        public static string FmdMixedBulkServiceUrl => GetEntryFromConfig("FmdMixedBulkServiceUrl");

        /// <summary>
        /// Gets the FMD bulk service URL.
        /// </summary>
        /// <value>
        /// The FMD bulk service URL.
        /// </value>
        public static string FmdBulkServiceUrl => GetEntryFromConfig("FmdBulkServiceUrl");


        public static string FmdMasterDataServiceUrl => GetEntryFromConfig("FmdMasterDataServiceUrl");

        /// <summary>
        /// Gets or sets the os version.
        /// </summary>
        /// <value>
        /// The os version.
        /// </value>
        public static string OsVersion
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_osVersion))
                    return OsInfo.GetOSVersion();
                else
                    return _osVersion;
            }
            set
            {
                _osVersion = value;
            }
        }

        /// <summary>
        /// Gets the Sariel API URL.
        /// </summary>
        /// <value>
        /// The Sariel API URL.
        /// </value>
        public static string SarielApiUrl
        {
            get
            {
                string value;

                if (IsDev)
                {
                    value = Config.GetValue($"SarielApiUrl.{Config.GetValue("DevWebServiceKey")}", false);
                }
                else
                {
                    value = Config.GetValue("SarielApiUrl", false);
                }
                
                return ReplaceIfXp(value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether development mode is enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if development mode is enabled; otherwise, <c>false</c>.
        /// </value>
        public static bool IsDev
        {
            get
            {
                return Config.GetValue("DevWebServiceKey", "").Length > 0;
            }
        }

        private static string ReplaceIfXp(string value)
        {
            if (OsVersion.ToLower().Contains("xp") && value.StartsWith("https://"))
                return "http://" + value.Substring("https://".Length);
            else
                return value;
        }
    }
}

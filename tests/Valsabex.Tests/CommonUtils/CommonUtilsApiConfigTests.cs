/*
 * Checks that ApiConfig.Init takes URLs from the given dictionary and from the test App.config,
 * and leaves keys found in neither empty. It also checks that https becomes http when OsVersion
 * names Windows XP; Init is called again after each OsVersion change. OsVersion and the URLs are
 * static shared state, so the finally block resets both even when an assertion fails.
 */
using System.Collections.Generic;
using Valsabex.Common;
using Xunit;

namespace Valsabex.Tests.CommonUtils
{
    public class CommonUtilsApiConfigTests
    {
        [Fact]
        public void ApiConfig_GivesUrlsFromDictionaryAndAppConfig_PlainHttpOnXp()
        {
            var myDic = new Dictionary<string, string> { { "MultiRnApiUrl", "https://rn.test" }, { "LogApiUrl", "https://log.test/https" } };
            try
            {
                ApiConfig.OsVersion = "Linux";
                ApiConfig.Init(myDic);
                Assert.Equal("https://rn.test", ApiConfig.MultiRnApiUrl);
                Assert.Equal("", ApiConfig.FmdBulkServiceUrl);
                // App.config: DevWebServiceKey=dev1, więc adres Sariel pochodzi z klucza SarielApiUrl.dev1.
                Assert.True(ApiConfig.IsDev);
                Assert.Equal("https://sariel-dev1.test/api", ApiConfig.SarielApiUrl);

                ApiConfig.OsVersion = "Microsoft Windows XP";
                ApiConfig.Init(myDic);
                // Only the leading scheme changes; the "/https" later in the path is kept as it
                // was.
                Assert.Equal("http://log.test/https", ApiConfig.LogApiUrl);
                Assert.Equal("http://sariel-dev1.test/api", ApiConfig.SarielApiUrl);

                ApiConfig.OsVersion = " ";
                Assert.Equal(OsInfo.GetOSVersion(), ApiConfig.OsVersion);
                ApiConfig.Clear();
                Assert.Equal("", ApiConfig.MultiRnApiUrl);
            }
            finally
            {
                ApiConfig.OsVersion = null;
                ApiConfig.Clear();
            }
        }
    }
}

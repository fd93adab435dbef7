using System.Configuration;
using Valsabex.Core.Common.Configuration;
using Xunit;

namespace Valsabex.Tests
{
    public class ConfigTests
    {
        [Fact]
        public void GetValue_ReadsAppSettings_AndRequiredMissingThrows()
        {
            Assert.Equal("smtp.test", Config.GetValue("TestSetting"));
            Assert.Null(Config.GetValue("NoSuchSetting", false));
            Assert.Equal("x", Config.GetValue("NoSuchSetting", "x"));
            Assert.Throws<ConfigurationErrorsException>(() => Config.GetValue("NoSuchSetting"));
        }
    }
}

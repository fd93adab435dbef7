/*
 * Checks that a default FmdConfiguration carries the software name, supplier and language code,
 * and a version read from its own assembly, so the version follows the build.
 */
using Valsabex.Fmd;
using Xunit;

namespace Valsabex.Tests.Fmd
{
    public class FmdConfigurationTests
    {
        [Fact]
        public void FmdConfiguration_RequestIdentity_NamesSoftwareSupplierLibraryVersionAndLanguage()
        {
            var myConfig = new FmdConfiguration();

            Assert.Equal("Valsabex FMD", myConfig.SoftwareName);
            Assert.Equal("Valsabex Sp. z o.o.", myConfig.SoftwareSupplier);
            Assert.Equal(typeof(FmdConfiguration).Assembly.GetName().Version.ToString(), myConfig.SoftwareVersion);
            Assert.Equal("pol", myConfig.Language);
        }
    }
}

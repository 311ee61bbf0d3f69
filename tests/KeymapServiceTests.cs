extern alias keymap;
using Xunit;
using VersionTranslator = keymap::telnevel.VersionTranslator;

namespace telnevel.Tests
{
    public class KeymapServiceTests
    {
        [Fact]
        public void VersionTranslatorConvertsBothWays()
        {
            Assert.Equal("1.2.3.4", VersionTranslator.ToStrVersion(16909060));
            Assert.Equal(16909060u, VersionTranslator.ToUIntVersion("1.2.3.4"));
        }
    }
}

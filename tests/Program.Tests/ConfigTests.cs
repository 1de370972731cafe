using Config;
using Xunit;

namespace Program.Tests
{
    public class ConfigTests
    {
        [Fact]
        public void LanguageTypeSerializesAsItsName()
        {
            var json = Newtonsoft.Json.JsonConvert.SerializeObject(LanguageType.EN);
            Assert.Equal("\"EN\"", json);
        }
    }
}

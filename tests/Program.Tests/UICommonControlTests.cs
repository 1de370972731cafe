using System.Globalization;
using Brireria.Base.Utils.Helper;
using Xunit;

namespace Program.Tests
{
    public class UICommonControlTests
    {
        // NumericControl commits its text on Enter through CustomConvert.ToDouble.
        [Fact]
        public void NumericTextCommitReadsDotInCommaCultureAndFallsBackToZero()
        {
            var saved = CultureInfo.CurrentCulture;
            try
            {
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                Assert.Equal(1.5, "1.5".ToDouble());
                Assert.Equal(0, "12a".ToDouble());
            }
            finally
            {
                CultureInfo.CurrentCulture = saved;
            }
        }
    }
}

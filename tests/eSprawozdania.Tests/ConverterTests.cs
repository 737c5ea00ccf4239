/*
 * The zl unit gives 1234.5 as "1234.50" and tys keeps 1234 as entered. A required null returns
 * null and appends "Pole Aktywa jest wymagane\n" to the error.
 */
using eSprawozdania.TypeConverter;
using Xunit;

namespace eSprawozdania.Tests
{
    public class ConverterTests
    {
        [Fact]
        public void KwotaKeepsThousandsAsEnteredAndGivesZlotyTwoDecimals()
        {
            string error = "";
            Assert.Equal("1234.50", ((object)1234.5).ToString("Aktywa", true, "zl", ref error));
            Assert.Equal("1234", ((object)1234).ToString("Aktywa", true, "tys", ref error));
            Assert.Equal("", error);
            Assert.Null(((object)null).ToString("Aktywa", true, "zl", ref error));
            Assert.Equal("Pole Aktywa jest wymagane\n", error);
        }
    }
}

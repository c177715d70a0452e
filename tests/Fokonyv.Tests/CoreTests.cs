using Xunit;

namespace Fokonyv.Tests
{
    /// <summary>
    /// A nyelvi fájl és a számok, számlaszámok formázásának szabályai.
    /// </summary>
    public class CoreTests
    {
        [Fact]
        public void LocalizerTranslatesKnownKeysAndReturnsOthersUnchanged()
        {
            Localizer localizer = new Localizer("hu");
            Assert.Equal("Átutalás", localizer.Translate(StringTable.Get(-371537094)));
            Assert.Equal("Nincs_ilyen_kulcs", localizer.Translate("Nincs_ilyen_kulcs"));
            Assert.Equal("Átutalás", new Localizer(null).Translate(StringTable.Get(-371537094)));
        }

        [Fact]
        public void NumbersAndAccountsAreParsedAndFormatted()
        {
            Formatter formatter = new Formatter();
            Assert.Equal(1234.5, formatter.ParseNumber("1 234,5"));
            Assert.Equal(0d, formatter.ParseNumber("abc"));
            Assert.Equal("1234.50", formatter.FormatValue(1234.499, 2));
            Assert.Equal("384", formatter.FormatValue("38400000"));
            Assert.Equal("000042", formatter.PadNumber(42, 6));
            Assert.Equal("március", formatter.FormatValue(3));
        }
    }
}

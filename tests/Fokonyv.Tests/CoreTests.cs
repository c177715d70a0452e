using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Fokonyv.Tests
{
    /// <summary>
    /// A nyelvi fájl és a számok, számlaszámok formázásának szabályai.
    /// </summary>
    public class CoreTests
    {
        /// <summary>A buildben lévő fájlok: a src alatti .cs fájlok, kivéve a projekt "még nincs a buildben" listáját</summary>
        internal static IEnumerable<string> BuildFiles()
        {
            string root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "src", "Fokonyv.csproj")))
                root = Path.GetDirectoryName(root);
            string src = Path.Combine(root, "src");
            var removed = Regex.Matches(File.ReadAllText(Path.Combine(src, "Fokonyv.csproj")), "Compile Remove=\"([^\"]+)\"")
                .Select(m => Path.GetFullPath(Path.Combine(src, m.Groups[1].Value.Replace('\\', Path.DirectorySeparatorChar)))).ToHashSet();
            return Directory.GetFiles(src, "*.cs", SearchOption.AllDirectories)
                .Where(f => !removed.Contains(Path.GetFullPath(f)) && !f.Contains(Path.DirectorySeparatorChar + "obj" + Path.DirectorySeparatorChar));
        }

        [Fact]
        public void EveryKeyOfTheBuildHasItsText()
        {
            var missing = BuildFiles()
                .SelectMany(f => Regex.Matches(File.ReadAllText(f), @"StringTable\.Get\(\s*(-?\d+)\s*\)").Select(m => int.Parse(m.Groups[1].Value)))
                .Distinct().Where(k => { try { StringTable.Get(k); return false; } catch (System.Collections.Generic.KeyNotFoundException) { return true; } });
            Assert.Empty(missing);
        }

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
            // Egész sorszám és hossz: a kód nullákkal kiegészítve (az árfolyam-különbözet tételének sorszáma)
            Assert.Equal("000007", formatter.FormatDisplay(7, 6));
            Assert.Equal("március", formatter.FormatValue(3));
        }
    }
}

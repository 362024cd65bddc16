/*
 * Checks, through whole argument lists, how the command-line parser sets its flags and values.
 * Options match whatever their case, and unknown tokens are skipped. A value option takes the next
 * token whatever it looks like. A value option with nothing after it leaves every value empty.
 */
using Autodesk.AutoCAD.ValraTro;
using Xunit;

namespace ValraTro.Tests
{
    public class CommandLineParserTests
    {
        /// <summary>
        /// Each call builds a new parser, so no flag or value carries over from one case to the
        /// next.
        /// </summary>
        private static CommandLineParser Parse(params string[] args)
        {
            var parser = new CommandLineParser();
            parser.Parse(args);
            return parser;
        }

        [Fact]
        public void OptionsMatchWithoutCaseAndUnknownArgumentsAreIgnored()
        {
            // "/Reset" and "/ConsoleLog" are written in mixed case and still set their flags;
            // "bogus" and "-x" set none of the flags asserted here.
            var p = Parse("/E", "bogus", "/S", "/NET", "/Reset", "/A", "/ConsoleLog", "-x");
            Assert.True(p.LaunchExportSettings);
            Assert.True(p.SilentMode);
            Assert.True(p.ExportSettings.IncludeNetworkFiles);
            Assert.True(p.LaunchResetSettings);
            Assert.True(p.SkipACADCheck);
            Assert.True(p.EchoLogToConsole);
            Assert.False(p.LaunchImportSettings);
            Assert.False(p.DapMode);
        }

        [Fact]
        public void ValueOptionTakesNextTokenEvenIfItLooksLikeAnOption()
        {
            // "/s" is taken as the file name, so silent mode stays off; "/product" is taken as the
            // value of "/from", so Product is left empty.
            var p = Parse("/file", "/s", "/from", "/product");
            Assert.Equal("/s", p.ImportSettings.ImportFileName);
            Assert.False(p.SilentMode);
            Assert.Equal("/product", p.FromProduct);
            Assert.Equal("", p.Product);
        }

        [Fact]
        public void TrailingValueOptionsAreIgnored()
        {
            // Each value option comes last, so no value follows it; the "/s" before it must still
            // count.
            foreach (var option in new[] { "/file", "/product", "/language", "/from", "/source", "/target" })
            {
                var p = Parse("/s", option);
                Assert.True(p.SilentMode);
                Assert.Equal("", p.ImportSettings.ImportFileName);
                Assert.Equal("", p.Product);
                Assert.Equal("", p.Language);
                Assert.Equal("", p.FromProduct);
                Assert.Equal("", p.SourceCuix);
                Assert.Equal("", p.TargetCuix);
            }
        }
    }
}

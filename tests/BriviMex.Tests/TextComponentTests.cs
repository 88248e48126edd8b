/*
 * Solves the text components on short strings and checks which parts each one extracts, how the
 * flag input changes the result, and the warning given when input is missing.
 */
using Xunit;

namespace BriviMex.Tests
{
    public class TextComponentTests
    {
        [Fact]
        public void PickNumberKeepsEachNumberAsWritten()
        {
            var c = Host.Solve("PickNumber", "ab12c3.5", "false");
            // Each number run is kept as written, so "3.5" stays a string and is not turned into
            // 3.5 as a number.
            Assert.Equal(new[] { "12", "3.5" }, Host.Out(c, 0));
        }

        [Fact]
        public void PickNumberDeletesWhiteSpaceFirstWhenAsked()
        {
            var c = Host.Solve("PickNumber", "1 2 and 3", "true");
            // With whitespace removed first, "1 2" becomes "12" before the numbers are picked.
            Assert.Equal(new[] { "12", "3" }, Host.Out(c, 0));
        }

        [Fact]
        public void PickChineseTakesOnlyChineseRuns()
        {
            var c = Host.Solve("PickChinese", "ab中文12汉字", "false");
            // The Latin letters and the digits between the two runs are dropped, and the runs come
            // back in order.
            Assert.Equal(new[] { "中文", "汉字" }, Host.Out(c, 0));
        }

        [Fact]
        public void PickEnglishTakesLetterRuns()
        {
            var c = Host.Solve("PickEnglish", "ab12Cd中", "false");
            // Case does not matter, and the Chinese character is not a letter run.
            Assert.Equal(new[] { "ab", "Cd" }, Host.Out(c, 0));
        }

        [Fact]
        public void IsNumberFlagsEachEntryAndParsesTheNumbers()
        {
            var c = Host.Solve("IsNumber", "12;abc; 3.5 ", "false");
            // The entries are split on semicolons, and " 3.5 " still counts as a number despite
            // its spaces.
            Assert.Equal(new[] { "True", "False", "True" }, Host.Out(c, 0));
            // Output 1 holds only the parsed numbers, two values for three entries.
            Assert.Equal(new[] { 12.0, 3.5 }, Host.OutValues<double>(c, 1));
        }

        /// <summary>Issue 23: the half-width flag turns full-width digits into numbers.</summary>
        [Fact]
        public void IsNumberWithTheFlagConvertsFullWidthDigits()
        {
            var c = Host.Solve("IsNumber", "１２;３．５", "true");
            // With the flag set, both full-width entries, including the one with a full-width
            // point, parse as 12 and 3.5.
            Assert.Equal(new[] { "True", "True" }, Host.Out(c, 0));
            Assert.Equal(new[] { 12.0, 3.5 }, Host.OutValues<double>(c, 1));
        }

        [Fact]
        public void AMissingInputLeavesTheOutputEmptyWithAWarning()
        {
            var c = Host.Solve("PickNumber");
            Assert.Empty(Host.Out(c, 0));
            // No inputs leaves output 0 empty and adds at least one warning-level message.
            Assert.Contains(c.Messages, m => m.Level == Grasshopper.Kernel.GH_RuntimeMessageLevel.Warning);
        }
    }
}

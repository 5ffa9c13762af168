/*
 * Checks that LimitChars turns null or blank text into an empty string and trims before cutting,
 * so "  abcdef " with 3 gives "abc".
 */
using EWayAPI;
using Xunit;

namespace EWayAPI.Tests
{
    public class EwayExtensionsTests
    {
        [Fact]
        public void LimitChars_EmptiesBlankTextAndTrimsThenCuts()
        {
            Assert.Equal(string.Empty, ((string)null).LimitChars(3));
            Assert.Equal(string.Empty, "   ".LimitChars(3));
            Assert.Equal("abc", "  abcdef ".LimitChars(3));
        }
    }
}

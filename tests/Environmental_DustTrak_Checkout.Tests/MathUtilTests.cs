using Environmental_DustTrak_Checkout.Controls;
using Xunit;

namespace Environmental_DustTrak_Checkout.Tests
{
    public class MathUtilTests
    {
        [Theory]
        [InlineData("10", true, 10)]   // stays at the top
        [InlineData("10", false, 9)]
        [InlineData("0", false, 0)]    // stays at the bottom
        [InlineData("25", false, 9)]   // steps from the clamped value
        [InlineData("abc", true, 1)]   // text that is no number counts as 0
        public void IncrementDecrementNumber_StepsWithinRange(string num, bool increment, int expected)
        {
            Assert.Equal(expected, MathUtil.IncrementDecrementNumber(num, 0, 10, increment));
        }

        [Theory]
        [InlineData("-3", 0, 59, 0)]
        [InlineData("75", 0, 59, 59)]
        [InlineData("x", 5, 59, 5)]    // unparsed text counts as 0, clamped to the range
        [InlineData("3", 9, 5, 5)]     // minimum above maximum: the maximum wins
        public void ValidateNumber_Clamps(string num, int min, int max, int expected)
        {
            Assert.Equal(expected, MathUtil.ValidateNumber(num, min, max));
        }
    }
}

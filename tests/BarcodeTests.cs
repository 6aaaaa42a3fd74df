/*
 * Tests the barcode helpers in GlobalFunctions: IsPlu must accept the 13- and 8-digit codes shown,
 * reject the same codes with a changed last digit, and reject a 9-digit code; gen_paritybit must
 * give "0" for seven zeros.
 */
using Frame.Global;
using Xunit;

namespace Frame.Tests
{
    public class BarcodeTests
    {
        [Theory]
        [InlineData("4006381333931", true)]
        [InlineData("96385074", true)]
        [InlineData("4006381333932", false)]
        [InlineData("96385075", false)]
        [InlineData("123456789", false)]
        public void IsPluChecksLengthAndParityDigit(string code, bool expected)
        {
            Assert.Equal(expected, GlobalFunctions.IsPlu(code));
        }

        [Fact]
        public void ParityBitIsZeroWhenTheSumEndsInZero()
        {
            Assert.Equal("0", GlobalFunctions.gen_paritybit("0000000"));
        }
    }
}

using Frame.Global;
using Xunit;

namespace Frame.Tests
{
    public class BarcodeTests
    {
        [Theory]
        [InlineData("4006381333931", true)]
        [InlineData("6901234567892", true)]
        [InlineData("96385074", true)]
        [InlineData("4006381333932", false)]
        [InlineData("96385075", false)]
        [InlineData("123456789", false)]
        public void IsPluChecksLengthAndParityDigit(string code, bool expected)
        {
            Assert.Equal(expected, GlobalFunctions.IsPlu(code));
        }

        [Fact]
        public void ParityBitOfEan13Body()
        {
            Assert.Equal("1", GlobalFunctions.gen_paritybit("400638133393"));
            Assert.Equal("0", GlobalFunctions.gen_paritybit("0000000"));
        }
    }
}

/*
 * Checks that the DES helpers round-trip text with the default key and with a given key, and that
 * the MD5 helper returns a lower-case hex digest.
 */
using Frame.Global;
using Xunit;

namespace Frame.Tests
{
    public class EncryptionTests
    {
        [Fact]
        public void DesRoundTripWithTheDefaultKey()
        {
            string secret = GlobalFunctions.EnCodeDES("口令 abc123");
            Assert.NotEqual("口令 abc123", secret);
            Assert.Equal("口令 abc123", GlobalFunctions.DeCodeDES(secret));
        }

        [Fact]
        public void DesRoundTripWithAGivenKeyNeedsThatKey()
        {
            // The key comes first and the text second, and the result differs from the default-key
            // cipher of the same text.
            string secret = GlobalFunctions.EnCodeDES("12345678", "frame");
            Assert.NotEqual(GlobalFunctions.EnCodeDES("frame"), secret);
            Assert.Equal("frame", GlobalFunctions.DeCodeDES("12345678", secret));
            string wrong;
            // A wrong key may fail the padding check and throw, or decode to other text; either
            // way the plain text is not recovered.
            try
            {
                wrong = GlobalFunctions.DeCodeDES("87654321", secret);
            }
            catch (System.Security.Cryptography.CryptographicException)
            {
                wrong = null;
            }
            Assert.NotEqual("frame", wrong);
        }

        [Fact]
        public void Md5IsTheLowerCaseHexDigest()
        {
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", GlobalFunctions.MD5("abc"));
        }
    }
}

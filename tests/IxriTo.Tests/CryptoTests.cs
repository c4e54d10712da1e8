/*
 * Round-trips Crypto's string and stream overloads, including Polish characters and empty input.
 */
using IxriTo.Utils;
using Xunit;

namespace IxriTo.Tests
{
    public class CryptoTests
    {
        [Fact]
        public void StringEncryptDecryptRoundTrip()
        {
            string cipher = Crypto.Encrypt("Zażółć gęślą jaźń 123");
            Assert.NotEqual("Zażółć gęślą jaźń 123", cipher);
            Assert.Equal("Zażółć gęślą jaźń 123", Crypto.Decrypt(cipher));
            Assert.Equal("", Crypto.Encrypt(""));
        }

        [Fact]
        public void StreamEncryptDecryptRoundTrip()
        {
            string text = new string('x', 100) + " stream body";
            var cipher = Crypto.Encrypt(Crypto.ToStream(text));
            Assert.Equal(text, Crypto.FromStream(Crypto.Decrypt(cipher)));
            // An empty stream must encrypt to zero bytes rather than to a padding block.
            Assert.Equal(0, Crypto.Encrypt(new System.IO.MemoryStream()).Length);
        }

        [Fact]
        public void EncryptedStreamStaysOpen()
        {
            // The three-byte input gives 16 bytes. Reading Length at all shows that the returned
            // stream was left open.
            Assert.Equal(16, Crypto.Encrypt(Crypto.ToStream("abc")).Length);
        }

        [Fact]
        public void EmptyStreamRoundTrip()
        {
            Assert.Equal(0, Crypto.Decrypt(Crypto.Encrypt(new System.IO.MemoryStream())).Length);
        }
    }
}

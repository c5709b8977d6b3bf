/*
 * Checks that StringEncryptor output differs from the plaintext, decrypts with the same pass
 * phrase and throws a CryptographicException, or a subclass, under another phrase.
 */
using System.Security.Cryptography;
using obbeRa.Services;
using Xunit;

namespace obbeRa.Tests
{
    public class StringEncryptorTests
    {
        [Fact]
        public void EncryptedTextDecryptsWithItsPassPhraseOnly()
        {
            var encryptor = new StringEncryptor();

            string cipher = encryptor.Encrypt("driver-password", "device-key");

            Assert.NotEqual("driver-password", cipher);
            Assert.Equal("driver-password", encryptor.Decrypt(cipher, "device-key"));
            Assert.ThrowsAny<CryptographicException>(() => encryptor.Decrypt(cipher, "other-key"));
        }
    }
}

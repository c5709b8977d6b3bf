/*
 * Encrypts text to Base64 and back with Rijndael in CBC mode, using a key derived from the
 * caller's pass phrase and a fixed initialization vector. Encrypt and Decrypt must derive the key
 * the same way (same pass phrase, no salt, 32 bytes) and share the IV. Otherwise decryption throws
 * or returns the wrong text.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using obbeRa.Services.Interfaces;

namespace obbeRa.Services
{
    public class StringEncryptor : IEncryptDecrypt
    {
        // This constant determines the number of bits in the encryption key
        private const int keysize = 256;

        /// <summary>
        /// Shared by both directions, because decryption needs exactly the IV used for encryption.
        /// </summary>
        private static readonly byte[] initVectorBytes = Encoding.ASCII.GetBytes("tu89geji340t89u2");

        public string Encrypt(string plainText, string passPhrase)
        {
            byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);
            var password = new PasswordDeriveBytes(passPhrase, null);
            // keysize / 8 = 256 / 8 = 32 bytes, which gives a 256-bit key.
            byte[] keyBytes = password.GetBytes(keysize / 8);

            using (var symmetricKey = new RijndaelManaged())
            {
                symmetricKey.Mode = CipherMode.CBC;

                using (ICryptoTransform encryptor = symmetricKey.CreateEncryptor(keyBytes, initVectorBytes))
                {
                    using (var memoryStream = new MemoryStream())
                    {
                        using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                        {
                            cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
                            // Flushing writes the padded last block, so reading memoryStream
                            // before this call would miss it.
                            cryptoStream.FlushFinalBlock();

                            byte[] cipherTextBytes = memoryStream.ToArray();

                            return Convert.ToBase64String(cipherTextBytes);
                        }
                    }
                }
            }
        }

        public string Decrypt(string cipherText, string passPhrase)
        {
            // Throws FormatException if cipherText is not valid Base64.
            byte[] cipherTextBytes = Convert.FromBase64String(cipherText);
            var password = new PasswordDeriveBytes(passPhrase, null);
            byte[] keyBytes = password.GetBytes(keysize / 8);

            using (var symmetricKey = new RijndaelManaged())
            {
                symmetricKey.Mode = CipherMode.CBC;

                using (ICryptoTransform decryptor = symmetricKey.CreateDecryptor(keyBytes, initVectorBytes))
                {
                    using (var memoryStream = new MemoryStream(cipherTextBytes))
                    {
                        using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                        {
                            // The buffer is sized to the ciphertext because padded plaintext is
                            // never longer. decryptedByteCount then trims the unused tail so only
                            // decrypted bytes become text.
                            var plainTextBytes = new byte[cipherTextBytes.Length];
                            int decryptedByteCount = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);

                            return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);
                        }
                    }
                }
            }
        }
    }
}

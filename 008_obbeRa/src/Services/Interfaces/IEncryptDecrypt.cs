namespace obbeRa.Services.Interfaces
{
    /// <summary>
    /// A interface to provide encryption services.
    /// </summary>
    public interface IEncryptDecrypt
    {
        /// <summary>
        /// The same passPhrase has to be given to Decrypt to reverse this.
        /// </summary>
        string Encrypt (string plainText, string passPhrase);
        string Decrypt (string cipherText, string passPhrase);
    }
}

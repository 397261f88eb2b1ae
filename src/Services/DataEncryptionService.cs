namespace Ralsatra.GalteLin.Services
{
    using System;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;

    /// <summary>
    /// This class encrypts and decrypts data with AES.
    /// </summary>
    public class DataEncryptionService : IDataEncryptionService
    {
        /// <summary>
        /// This field stores the AES key. It is held here, the same on every machine, since a file
        /// encrypted on one machine is decrypted by this module on another.
        /// </summary>
        private static readonly byte[] Key = Convert.FromBase64String("PapON3PtlfWdur9W1xpe0OaA+mjEfZQvzkg4+uknjj0=");

        /// <summary>
        /// Encrypts the specified data with a fresh initialization vector.
        /// </summary>
        /// <param name="originalData">The data to encrypt.</param>
        /// <returns>The initialization vector followed by the ciphertext, as Base64 text.</returns>
        public string EncryptData(string originalData)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = Key;
                aes.GenerateIV();
                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                {
                    byte[] data = Encoding.UTF8.GetBytes(originalData);
                    return Convert.ToBase64String(aes.IV.Concat(encryptor.TransformFinalBlock(data, 0, data.Length)).ToArray());
                }
            }
        }

        /// <summary>
        /// Decrypts text made by <see cref="EncryptData"/>.
        /// </summary>
        /// <param name="encryptedData">The encrypted data.</param>
        /// <returns>The original data.</returns>
        /// <exception cref="FormatException">The text is not Base64.</exception>
        /// <exception cref="CryptographicException">The text is no ciphertext of this class.</exception>
        public string DecryptData(string encryptedData)
        {
            byte[] data = Convert.FromBase64String(encryptedData);
            using (Aes aes = Aes.Create())
            {
                int ivLength = aes.BlockSize / 8;
                if (data.Length < 2 * ivLength || data.Length % ivLength != 0)
                {
                    // Shorter than an initialization vector and one block, or not whole blocks: no
                    // ciphertext. Mono's decryptor would throw an ArgumentException for it.
                    throw new CryptographicException();
                }

                aes.Key = Key;
                aes.IV = data.Take(ivLength).ToArray();
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, ivLength, data.Length - ivLength));
                }
            }
        }
    }
}

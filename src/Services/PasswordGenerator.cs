namespace Ralsatra.GalteLin.Services
{
    using System;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;
    using Microsoft.Practices.Unity;
    using Resources;

    /// <summary>
    /// This class derives passwords from lock files and writes unlock files.
    /// </summary>
    public class PasswordGenerator : IPasswordGenerator
    {
        /// <summary>
        /// This field stores the character sets that the password's characters are taken from in
        /// turn, so that every password has as many of each as the CLIA rule asks for.
        /// </summary>
        private static readonly string[] CharacterSets = { "ABCDEFGHJKLMNPQRSTUVWXYZ", "abcdefghijkmnopqrstuvwxyz", "23456789", "!#$%&*+-=?@" };

        /// <summary>
        /// This field stores the length of the generated passwords.
        /// </summary>
        private const int PasswordLength = 12;

        /// <summary>
        /// This field stores a data encryption service instance.
        /// </summary>
        private readonly IDataEncryptionService dataEncryptionService;

        /// <summary>
        /// Initializes a new instance of the <see cref="PasswordGenerator"/> class.
        /// </summary>
        /// <param name="container">The unity container.</param>
        public PasswordGenerator(IUnityContainer container)
        {
            this.dataEncryptionService = container.Resolve<IDataEncryptionService>();
        }

        /// <summary>
        /// Generates the password from a lock file.
        /// </summary>
        /// <param name="pathOfFile">Path of the lock file.</param>
        /// <returns>The generated password.</returns>
        public string GeneratePasswordFromLockFile(string pathOfFile)
        {
            string userName;
            return this.GeneratePasswordFromLockFile(pathOfFile, out userName);
        }

        /// <summary>
        /// Creates the unlock file.
        /// </summary>
        /// <param name="data">Data which is encrypted before it is written to the unlock file.</param>
        /// <param name="selectedFilePath">Path where the unlock file gets saved.</param>
        public void CreateUnlockFile(string data, string selectedFilePath)
        {
            File.WriteAllText(selectedFilePath, this.dataEncryptionService.EncryptData(data));
        }

        /// <summary>
        /// Generates the password and reads the login name from a lock file, which holds the
        /// encrypted login name. The same lock file always gives the same password.
        /// </summary>
        /// <param name="pathOfFile">Path of the lock file.</param>
        /// <param name="userName">The login name.</param>
        /// <returns>The generated password.</returns>
        /// <exception cref="InvalidDataException">The lock file can't be decrypted.</exception>
        public string GeneratePasswordFromLockFile(string pathOfFile, out string userName)
        {
            string lockData = File.ReadAllText(pathOfFile);

            try
            {
                userName = this.dataEncryptionService.DecryptData(lockData);
            }
            catch (Exception e) when (e is FormatException || e is CryptographicException)
            {
                throw new InvalidDataException(ErrorMessages.GalteLin_UnLockFile_Corrupted, e);
            }

            byte[] hash;
            using (SHA256 sha256 = SHA256.Create())
            {
                hash = sha256.ComputeHash(Encoding.UTF8.GetBytes(lockData));
            }

            StringBuilder password = new StringBuilder();
            for (int i = 0; i < PasswordLength; i++)
            {
                string characterSet = CharacterSets[i % CharacterSets.Length];
                password.Append(characterSet[hash[i] % characterSet.Length]);
            }

            return password.ToString();
        }
    }
}

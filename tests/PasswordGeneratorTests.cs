/*
 * Tests the lock-file password generator together with the data encryption service. A lock file
 * holds an encrypted user name; the generator decrypts it, returns the name and derives a password
 * that meets the stricter rules, and it writes unlock files encrypted. Files are written to the
 * application base directory and overwritten on each run.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using Ralsatra.GalteLin.Resources;
using Ralsatra.GalteLin.Services;
using Xunit;

namespace Ralsatra.GalteLin.Tests
{
    public class PasswordGeneratorTests
    {
        private readonly TestHost host = new TestHost();

        [Fact]
        public void LockFilesGiveTheUserAndAPasswordAndUnlockFilesAreEncrypted()
        {
            IDataEncryptionService encryption = this.host.Resolve<IDataEncryptionService>();
            IPasswordGenerator generator = this.host.Resolve<IPasswordGenerator>();
            string lockFile = OutputFile("jsmith.lock"), otherLockFile = OutputFile("other.lock"), unlockFile = OutputFile("jsmith.unlock");
            File.WriteAllText(lockFile, encryption.EncryptData("jsmith"));
            // Both files hold the same name, but each encryption differs, so different passwords
            // show that the password depends on the file's ciphertext and not only on the name.
            File.WriteAllText(otherLockFile, encryption.EncryptData("jsmith"));

            string userName;
            string password = generator.GeneratePasswordFromLockFile(lockFile, out userName);

            Assert.Equal("jsmith", userName);
            Assert.True(PasswordValidator.Validate(password, true));
            // Reading the same file again gives the same password.
            Assert.Equal(password, generator.GeneratePasswordFromLockFile(lockFile));
            Assert.NotEqual(password, generator.GeneratePasswordFromLockFile(otherLockFile));

            generator.CreateUnlockFile("unlock jsmith", unlockFile);
            Assert.Equal("unlock jsmith", encryption.DecryptData(File.ReadAllText(unlockFile)));

            // Encrypting the same text twice gives different results, which is why the two lock
            // files above differ.
            Assert.NotEqual(encryption.EncryptData("data"), encryption.EncryptData("data"));
            Assert.Equal("data", encryption.DecryptData(encryption.EncryptData("data")));
        }

        [Fact]
        public void CorruptedDataIsRejected()
        {
            IDataEncryptionService encryption = this.host.Resolve<IDataEncryptionService>();
            string lockFile = OutputFile("corrupted.lock");
            File.WriteAllText(lockFile, "corrupted");

            // Text that isn't in encrypted form is reported as InvalidDataException with the
            // corrupted-file message.
            InvalidDataException e = Assert.Throws<InvalidDataException>(() => this.host.Resolve<IPasswordGenerator>().GeneratePasswordFromLockFile(lockFile));
            Assert.Equal(ErrorMessages.GalteLin_UnLockFile_Corrupted, e.Message);

            // DecryptData itself lets the errors through unchanged: text that isn't base64 gives
            // FormatException, and 17 or 32 zero bytes give a CryptographicException.
            Assert.Throws<FormatException>(() => encryption.DecryptData("no ciphertext!"));
            Assert.ThrowsAny<CryptographicException>(() => encryption.DecryptData(Convert.ToBase64String(new byte[17])));
            Assert.ThrowsAny<CryptographicException>(() => encryption.DecryptData(Convert.ToBase64String(new byte[32])));
        }

        private static string OutputFile(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
        }
    }
}

/*
 * Checks an entered PIN against the MD5 hashes listed in deserialized ServiceLoginData. The PIN is
 * hashed from its UTF-8 bytes, encoded as Base64, and compared with each entry's
 * EncryptedPassword. IsPinValid answers whether any entry matches, GetPinIndex reports which entry
 * matched, and GetHashedPin returns the same hash for storing. The class holds no state, so calls
 * may come in any order.
 */
namespace Ralsatra.GalteLin.Services
{
    using System;
    using System.Security.Cryptography;
    using System.Text;

    /// <summary>
    /// This class provides methods to handle PIN locks.
    /// </summary>
    public class PinValidationService : IPinValidationService
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PinValidationService"/> class.
        /// </summary>
        public PinValidationService()
        {
        }

        /// <summary>
        /// Determines whether the given PIN is valid.
        /// </summary>
        /// <param name="enteredPin">The PIN.</param>
        /// <param name="deserializedServiceFile">The service file.</param>
        /// <returns>True if the given PIN is valid, false otherwise.</returns>
        public bool IsPinValid(string enteredPin, ServiceLoginData deserializedServiceFile)
        {
            // Missing login data counts as an invalid PIN instead of raising an exception.
            if (deserializedServiceFile == null)
            {
                return false;
            }
            foreach (Password password in deserializedServiceFile.Passwords)
            {
                // The first matching entry ends the search, and an empty Passwords list gives
                // false.
                if (this.VerifyMd5Hash(enteredPin, password.EncryptedPassword))
                {
                    return true;
                }
            }               

            return false;
        }

        /// <summary>
        /// Gets the index of the PIN's password.
        /// </summary>
        /// <param name="enteredPin">The PIN.</param>
        /// <param name="deserializedServiceFile">The service file.</param>
        /// <returns>The index of the PIN's password.</returns>
        public int GetPinIndex(string enteredPin, ServiceLoginData deserializedServiceFile)
        {
            if (deserializedServiceFile == null)
            {
                // The value -1 covers both missing login data and no matching entry.
                return -1;
            }
            for (int i = 0; i < deserializedServiceFile.Passwords.Count; i++)
            {
                if (this.VerifyMd5Hash(enteredPin, deserializedServiceFile.Passwords[i].EncryptedPassword))
                {
                    // The index is one-based: a match on the first entry returns 1, so 0 is never
                    // returned.
                    return i + 1;
                }
            }
            return -1;
        }

        /// <summary>
        /// Gets the md5 hash of the given PIN.
        /// </summary>
        /// <param name="enteredPin">The PIN.</param>
        /// <returns>The md5 hash of the given PIN.</returns>
        public string GetHashedPin(string enteredPin)
        {
            // This uses the same hashing that verification uses, so a value stored from here will
            // match the same PIN later.
            return this.GetMd5Hash(enteredPin);
        }

        /// <summary>
        /// Gets the MD5 hash of the specified input.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns>The hashed result.</returns>
        private string GetMd5Hash(string input)
        {
            // A null PIN yields a null hash. The ordinal comparer treats two nulls as equal, so a
            // null PIN only matches a stored hash that is also null.
            if (input == null)
            {
                return null;
            }

            using (MD5 md5Hash = MD5.Create())
            {
                // Convert the input string to a byte array and compute the hash.
                byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));

                // An MD5 digest is 16 bytes, which encodes to a 24-character Base64 string.
                return Convert.ToBase64String(data);
            }
        }

        /// <summary>
        /// Verifies the given MD5 hash against the a MD5 hash.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="hash">The hash.</param>
        /// <returns>The verification result.</returns>
        /// <seealso cref="http://msdn.microsoft.com/en-us/library/system.security.cryptography.md5.aspx"/>
        private bool VerifyMd5Hash(string input, string hash)
        {
            // Hash the input. 
            string hashOfInput = this.GetMd5Hash(input);

            // Create a StringComparer an compare the hashes.
            StringComparer comparer = StringComparer.OrdinalIgnoreCase;

            // The comparison is ordinal and ignores letter case, so two strings that differ only
            // in case count as equal.
            if (comparer.Compare(hashOfInput, hash) == 0)
            {
                return true;
            }

            return false;
        }
    }
}

/*
 * Keeps, in each user's profile, a list of salted SHA256 hashes of that user's past passwords,
 * newest first and capped at HistorySize entries. AddPasswordToHistory checks that the membership
 * user exists and loads the profile's PasswordHistory. It drops an earlier entry for the same
 * password, puts a freshly salted hash at the front, trims the tail, writes the list back and
 * saves. IsPasswordAlreadyUsed does the same lookup and load, then rehashes the candidate with
 * each stored salt. Both methods go through the same private salt and hash helpers, so stored and
 * recomputed hashes share one format.
 */
namespace Ralsatra.GalteLin.Services
{
    using System;
    using System.Security.Cryptography;
    using System.Text;
    using System.Web.Security;
    using Microsoft.Practices.Unity;
    using Model;
    using Resources;
    using Wrapper;

    /// <summary>
    /// This class provides the password history services needed by the service.
    /// </summary>
    public class PasswordHistoryService : IPasswordHistoryService
    {
        /// <summary>
        /// This field stores the hashing algorithm used.
        /// </summary>
        private const string HashAlgorithmName = "SHA256";

        /// <summary>
        /// This field stores the salt's size.
        /// </summary>
        private const int SaltSize = 16;

        /// <summary>
        /// This field store a membership wrapper instance.
        /// </summary>
        private readonly IMembershipWrapper membershipWrapper;

        /// <summary>
        /// This field stores a profile base wrapper instance.
        /// </summary>
        private readonly IProfileBaseWrapper profileBaseWrapper;

        /// <summary>
        /// This field stores the History size value.
        /// </summary>
        private int historySize;

        /// <summary>
        /// Initializes a new instance of the <see cref="PasswordHistoryService"/> class.
        /// </summary>
        /// <param name="container">The unity container.</param>
        public PasswordHistoryService(IUnityContainer container)
        {
// Both wrappers are resolved once here, and every later lookup of a membership user or profile
// goes through them.
this.membershipWrapper = container.Resolve<IMembershipWrapper>();
this.profileBaseWrapper = container.Resolve<IProfileBaseWrapper>();
               // The cap is fixed at 10 here, and the private setter means no caller can change it
               // after construction.
               this.HistorySize = 10;
        }

        /// <summary>
        /// Gets the size of the passwords history.
        /// </summary>
        /// <value>
        /// The size of the history.
        /// </value>
        public int HistorySize { 
            get { 
                return historySize;
            } 
            private set
            {
                historySize = value;
            }
        }

        /// <summary>
        /// Add the specified password to the password history of the user.
        /// </summary>
        /// <param name="userName">The name of the user.</param>
        /// <param name="password">The new password of the specified user.</param>
        public void AddPasswordToHistory(string userName, string password)
        {
// The membership lookup only confirms that the user exists; the returned object is not used
// further.
MembershipUser foundUser = this.membershipWrapper.GetUser(userName);
            if (foundUser == null)
            {
                throw new ArgumentException(TechnicalMessages.UserMngtServ_CantFindUser, userName);
            }                       
                           

            IProfileBaseWrapper foundUserProfile = this.profileBaseWrapper.Create(userName);            
            // The profile must already hold a PasswordHistory object, because the cast and the
            // loop below depend on it.
            PasswordHistory foundUserPasswordHistory = (PasswordHistory)foundUserProfile.GetPropertyValue(ProfileFields.PasswordHistory);

            // In case the new password already exists in the history repeated, delete the old entry
foreach (EncryptedPassword encryptedPassword in foundUserPasswordHistory.Passwords)
{
    // Each stored entry is rehashed with its own salt, so the same plain password matches no
    // matter which salt it was saved with.
    if (encryptedPassword.Password == CreatePasswordHash(password, encryptedPassword.Salt))
    {
        // The loop ends right after Remove, so it never goes on enumerating a collection it has
        // just changed, and at most one earlier copy is dropped.
        foundUserPasswordHistory.Passwords.Remove(encryptedPassword);
        break;
    }
}

            // Create the new EncryptedPassword
            EncryptedPassword newPassword = new EncryptedPassword();

            // A new 16-byte salt is made for every entry, which encodes to a 24-character Base64
            // string.
            newPassword.Salt = CreateSalt(SaltSize);
            newPassword.Password = CreatePasswordHash(password, newPassword.Salt);

            // Inserting at index 0 keeps the newest hash first, so every entry from index
            // HistorySize onward is older than the cap allows.
            foundUserPasswordHistory.Passwords.Insert(0, newPassword);

            // If history size maximum value is reached, delete the oldest password from it.            
            while (foundUserPasswordHistory.Passwords.Count > HistorySize)
            {
                // For example, ten stored hashes plus the new one give a count of 11, and
                // RemoveAt(10) drops the oldest, leaving 10. A password that was reused was
                // already removed above, so it only moves to the front.
                foundUserPasswordHistory.Passwords.RemoveAt(HistorySize);
            }                        
            
            // Writing the list back and then calling Save is what persists the change; without
            // Save the edited history stays in memory only.
            foundUserProfile.SetPropertyValue(ProfileFields.PasswordHistory, foundUserPasswordHistory);                       
            foundUserProfile.Save();
        }

        /// <summary>
        /// Determines whether the specified password is already used.
        /// </summary>
        /// <param name="userName">The user name.</param>
        /// <param name="password">The new password.</param>
        /// <returns>
        /// True if the specified password is already used; otherwise, false.
        /// </returns>
        public bool IsPasswordAlreadyUsed(string userName, string password)
        {
            // Unknown users cause an ArgumentException here rather than a false result.
            MembershipUser foundUser = this.membershipWrapper.GetUser(userName);
            if (foundUser == null)
            {
                throw new ArgumentException(TechnicalMessages.UserMngtServ_CantFindUser, userName);
            }

            IProfileBaseWrapper foundUserProfile = this.profileBaseWrapper.Create(userName);
            PasswordHistory foundUserPasswordHistory = (PasswordHistory)foundUserProfile.GetPropertyValue(ProfileFields.PasswordHistory);

    // Only the last HistorySize passwords are kept, so only those can be detected as reused.
    foreach (EncryptedPassword encryptedPassword in foundUserPasswordHistory.Passwords)
            {
                if (encryptedPassword.Password == CreatePasswordHash(password, encryptedPassword.Salt))
        {
// The first match ends the search, and an empty history always gives false.
return true;
        }
    }

            return false;
        }         

        /// <summary>
        /// Creates the salt for the hash.
        /// </summary>
        /// <param name="size">The size of the salt.</param>
        /// <returns>A salt for the hash methods.</returns>
        private static string CreateSalt(int size)
        {
            // Generate a cryptographic random number.
            byte[] buff = new byte[size];
            // The bytes come from a cryptographic random generator, which is disposed as soon as
            // the buffer is filled.
            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(buff);
            }

            // Return a base64 string.
            return Convert.ToBase64String(buff);
        }

        /// <summary>
        /// Creates the password hash.
        /// </summary>
        /// <param name="password">The password to encrypt.</param>
        /// <param name="salt">The salt.</param>
        /// <returns>
        /// A new password with hash.
        /// </returns>
        private static string CreatePasswordHash(string password, string salt)
        {
            // The plain password comes first and the Base64 text of the salt is appended after it.
            // Changing this order would stop every stored hash from matching.
            string saltAndPassword = password + salt;

            byte[] inArray;
            using (HashAlgorithm algorithm = HashAlgorithm.Create(HashAlgorithmName))
            {
                // Encoding.Unicode is UTF-16 little-endian, two bytes per character, and stored
                // hashes depend on this exact encoding.
                byte[] bytes = Encoding.Unicode.GetBytes(saltAndPassword);
                inArray = algorithm.ComputeHash(bytes);
            }

            // A SHA256 digest is 32 bytes, which encodes to a 44-character Base64 string.
            return Convert.ToBase64String(inArray);
        }
    }
}

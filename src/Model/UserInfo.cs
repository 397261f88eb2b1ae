/*
 * Describes a user account: first and last name, user name, last modification time, activation and
 * service-user flags, and an optional password history. Regular users' names are stored
 * lower-cased, while a service user's name is kept exactly as supplied. The class is marked
 * serializable, but the password history is excluded, so a deserialized instance has a null
 * history until one is assigned.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Ralsatra.GalteLin.Model
{
    [Serializable]
    public class UserInfo
    {
        private string firstName;
        private string lastName;
        private string userName;
        private DateTime lastModified;
        private bool isActivated;
        private bool isServiceUser;

        [NonSerialized]
        private PasswordHistory passwordHistory;

        /// <summary>
        /// For serialization
        /// </summary>
        protected UserInfo()
        {
        }

        /// <summary>
        /// Always creates a regular user, so the name is lower-cased; for example, "JSmith" is
        /// stored as "jsmith".
        /// </summary>
        public UserInfo(string userName, DateTime lastModified, bool isActivated)
        {
            UserName = ConvertToLower(userName);
            this.lastModified = lastModified;
            this.isActivated = isActivated;
            this.isServiceUser = false;
        }

        public UserInfo(string userName, DateTime lastModified, bool isActivated, bool isServiceUser)
        {
            // Service user names keep their original casing; only regular user names are
            // normalized.
            if (!isServiceUser)
            {
                UserName = ConvertToLower(userName);
            }
            else
            {
                UserName = userName;
            }
            this.lastModified = lastModified;
            this.isActivated = isActivated;
            this.isServiceUser = isServiceUser;
        }

        public string FirstName
        {
            get { return firstName; }
            set
            {
                // The comparison only skips a redundant assignment; the stored value ends up the
                // same either way.
                if (this.firstName != value)
                {
                    this.firstName = value;
                }
            }
        }

        public string LastName
        {
            get { return lastName; }
            set
            {
                if (this.lastName != value)
                {
                    this.lastName = value;
                }
            }
        }

        public string UserName
        {
            get { return userName; }
            protected set { userName = value; }
        }

        public DateTime LastModified
        {
            get { return lastModified; }
            protected set
            {
                if (this.lastModified != value)
                {
                    this.lastModified = value;
                }
            }
        }

        public bool IsActivated
        {
            get { return isActivated; }
            protected set { isActivated = value; }
        }

        public PasswordHistory PasswordHistory
        {
            get { return passwordHistory; }
            set { passwordHistory = value; }
        }

        public bool IsServiceUser
        {
            get { return isServiceUser; }
            // Changing this flag after construction does not re-apply or undo the lower-casing
            // done in the constructor.
            set { isServiceUser = value; }
        }

        [SuppressMessage("Microsoft.Globalization", "CA1308:NormalizeStringsToUppercase", Justification = "JD: we need to convert to lower case.")]
        private static string ConvertToLower(string inputString)
        {
            // Null and empty inputs are returned unchanged, so a null user name stays null instead
            // of throwing. ToLowerInvariant gives the same result whatever the current culture is.
            if (!string.IsNullOrEmpty(inputString))
            {
                return inputString.ToLowerInvariant();
            }

            return inputString;
        }
    }
}

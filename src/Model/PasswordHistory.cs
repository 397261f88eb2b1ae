/*
 * Wraps a list of password and salt pairs that starts empty and that callers change directly
 * through the exposed list.
 */
using System.Collections.Generic;

namespace Ralsatra.GalteLin.Model
{
    public class PasswordHistory
    {
        private List<EncryptedPassword> passwords;

        public PasswordHistory()
        {
            passwords = new List<EncryptedPassword>();
        }

        public List<EncryptedPassword> Passwords
        {
            get { return passwords; }
        }
    }
}

/*
 * Plain holder that pairs a stored password value with its salt; both start null and are set only
 * through the properties.
 */
using System;

namespace Ralsatra.GalteLin.Model
{
    public class EncryptedPassword
    {
        /// <summary>
        /// Neither setter validates, so null or empty values are stored as given.
        /// </summary>
        private String password;
        private String salt;

        public EncryptedPassword()
        { }

        public String Password
        {
            get
            {
                return this.password;
            }
            set
            {
                this.password = value;
            }
        }

        public String Salt
        {
            get
            {
                return this.salt;
            }
            set
            {
                this.salt = value;
            }

        }
    }
}

namespace Ralsatra.GalteLin.Services
{
using System.Xml.Serialization;

    /// <summary>
    /// This class is used to store a password element of the service file.
    /// </summary>
    public class Password
    {
        /// <summary>
        /// This field stores the encrypted password.
        /// </summary>
        private string privateEncryptedPassword;

        /// <summary>
        /// Gets or sets the encrypted password: the text of the Password element.
        /// </summary>
        /// <value>
        /// The Base64 MD5 hash of a PIN.
        /// </value>
        [XmlText]
        public string EncryptedPassword
        {
            get
            {
                return this.privateEncryptedPassword;
            }

            set
            {
                this.privateEncryptedPassword = value;
            }
        }
    }
}

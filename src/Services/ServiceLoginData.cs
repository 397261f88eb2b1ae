/*
 * Serves as the XML serialization model for login data read from a service file. Type and Class
 * map to attributes of the element. Every repeated Password child element, with no wrapping
 * element around them, is collected into Passwords. PinValidationService reads that list to check
 * entered PINs.
 */
namespace Ralsatra.GalteLin.Services
{
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Xml;
using System.Xml.Serialization;

    /// <summary>
    /// This class is used to store login data retrieved from the service file.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1726", Justification = "XY: Login is a true word.")]
    public class ServiceLoginData
    {
        /// <summary>
        /// This field stores the passwords.
        /// </summary>
        private List<Password> privatePasswords;

        /// <summary>
        /// This field stores the service file's type.
        /// </summary>
        private string privateType;

        /// <summary>
        /// This field stores the service file's class.
        /// </summary>
        private string privateClass;

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceLoginData"/> class.
        /// </summary>
        public ServiceLoginData()
        {
            // The list is created here, so Passwords is never null, even for a file with no
            // Password elements.
            this.privatePasswords = new List<Password>();
        }

        /// <summary>
        /// Gets or sets the service file type.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        [SuppressMessage("Microsoft.Naming", "CA1721", Justification = "XY: 'Type' is externally specified.")]
        [XmlAttribute]
        public string Type
        {
            get
            {
                return this.privateType;
            }

            set
            {
                // Any string, including null, is stored as given; no check is made.
                this.privateType = value;
            }
        }

        /// <summary>
        /// Gets or sets the service file class.
        /// </summary>
        /// <value>
        /// The class.
        /// </value>
        [XmlAttribute]
        public string Class
        {
            get
            {
                return this.privateClass;
            }

            set
            {
                this.privateClass = value;
            }
        }

        /// <summary>
        /// Gets the password list.
        /// </summary>
        /// <value>
        /// The passwords.
        /// </value>
        [XmlElement(ElementName = "Password")]
        public List<Password> Passwords
        {
            get
            {
                // The same list instance is always returned. With no setter, XmlSerializer adds
                // deserialized items to this existing list, and callers can change its contents
                // but cannot replace it.
                return this.privatePasswords;
            }
        }
    }
}

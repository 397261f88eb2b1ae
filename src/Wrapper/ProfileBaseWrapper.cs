using System.Diagnostics.CodeAnalysis;
using System.Web.Profile;

namespace Ralsatra.GalteLin.Wrapper
{
    /// <summary>
    /// Wraps the <seealso cref="ProfileBase" /> class for mocking
    /// </summary>
    public class ProfileBaseWrapper : IProfileBaseWrapper
    {
        /// <summary>
        /// Set by Create. Save and the property accessors act on the most recent profile and throw
        /// NullReferenceException if Create has not been called.
        /// </summary>
        private ProfileBase _profileBase;

        /// <summary>
        /// Abstraction of <seealso cref="ProfileBase.Create" />
        /// </summary>
        /// <param name="userName">the user name of the profile to retrieve </param>
        /// <returns>the profile wrapper</returns>
        [SuppressMessage("Microsoft.Globalization", "CA1308:NormalizeStringsToUppercase", Justification = "MR: We need to convert to lower case.")]
        public IProfileBaseWrapper Create(string userName)
        {
            // Lowercased like the membership wrapper's user names. Unlike ConvertToLower there, a
            // null name throws here.
            this._profileBase = ProfileBase.Create(userName.ToLowerInvariant());
            // Returns this same instance, so a later Create through this wrapper replaces the
            // profile that earlier callers hold.
            return this;
        }

        /// <summary>
        /// Abstraction of <seealso cref="ProfileBase.Save" />
        /// </summary>
        public void Save()
        {
            this._profileBase.Save();
        }

        /// <summary>
        /// Abstraction of <seealso cref="ProfileBase.GetPropertyValue" />
        /// </summary>
        /// <param name="propertyName">the name of the property</param>
        /// <returns>the property value</returns>
        public object GetPropertyValue(string propertyName)
        {
            return this._profileBase.GetPropertyValue(propertyName);
        }

        /// <summary>
        /// Abstraction of <seealso cref="ProfileBase.SetPropertyValue" />
        /// </summary>
        /// <param name="propertyName">the name of the property</param>
        /// <param name="value">the base line value</param>
        public void SetPropertyValue(string propertyName, object value)
        {
            this._profileBase.SetPropertyValue(propertyName, value);
        }
    }
}

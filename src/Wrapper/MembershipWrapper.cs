using System.Diagnostics.CodeAnalysis;
using System.Web.Security;

namespace Ralsatra.GalteLin.Wrapper
{
    /// <summary>
    /// Concrete implementation of <seealso cref="IMembershipWrapper"/>
    /// </summary>
    public  class MembershipWrapper : IMembershipWrapper
    {
        /// <summary>
        /// Abstraction of <seealso cref="Membership.GetAllUsers()"/>
        /// </summary>
        public MembershipUserCollection GetAllUsers
        {
            get { return Membership.GetAllUsers(); }
        }

        /// <summary>
        /// Abstraction of <seealso cref="Membership.GetUser"/>
        /// </summary>
        /// <param name="userName">the user name to get</param>
        /// <returns>A <seealso cref="MembershipUser"/> object populated with the specified user's information from the data source.</returns>
        public MembershipUser GetUser(string userName)
        {
            return Membership.GetUser(ConvertToLower(userName));
        }
    
        /// <summary>
        /// Abstraction of <seealso cref="Membership.CreateUser"/>
        /// </summary>
        /// <param name="userName">user name</param>
        /// <param name="password">password</param>
        /// <param name="email">email address</param>
        /// <param name="passwordQuestion">hint question</param>
        /// <param name="passwordAnswer">hint answer</param>
        /// <param name="isApproved">is active user</param>
        /// <param name="status">status of creation</param>
        /// <returns><seealso cref="MembershipUser"/> object</returns>
        public MembershipUser CreateUser(string userName, string password, string email, string passwordQuestion, string passwordAnswer, bool isApproved, out MembershipCreateStatus status)
        {
            // Only the user name is lowercased. Password, email, question and answer pass through
            // as given.
            return Membership.CreateUser(ConvertToLower(userName), password, email, passwordQuestion, passwordAnswer, isApproved, out status);
        }
       
        /// <summary>
        /// Abstraction of <seealso cref="Membership.UpdateUser"/>
        /// </summary>
        /// <param name="user">a updated version of the <seealso cref="MembershipUser"/> object previously returned from the GetUser method</param>
        public void UpdateUser(MembershipUser user)
        {
            Membership.UpdateUser(user);
        }
        
        /// <summary>
        /// Verifies that the specified user name and password exist in the data source.
        /// </summary>
        /// <param name="username">The name of the user to validate.</param>
        /// <param name="password">The password for the specified user.</param>
        /// <returns>true if the specified username and password are valid; otherwise, false.</returns>
        public bool ValidateUser(string username, string password)
        {
            // Lowercased like GetUser and CreateUser, so sign-in matches the stored name whatever
            // case the user types. The password is passed exactly as typed.
            return Membership.ValidateUser(ConvertToLower(username), password);
        }
        
        /// <summary>
        /// Lowercases with the invariant culture, so names are stored and looked up in one form
        /// whatever the current culture. For example, "JSmith" becomes "jsmith". Null and empty
        /// strings are returned unchanged rather than throwing here.
        /// </summary>
        [SuppressMessage("Microsoft.Globalization", "CA1308:NormalizeStringsToUppercase", Justification = "MR: We need to convert to lower case.")]
        private static string ConvertToLower(string stringToConvert)
        {
            if (!string.IsNullOrEmpty(stringToConvert))
            {
                return stringToConvert.ToLowerInvariant();
            }

            return stringToConvert;
        }

        
    }
}

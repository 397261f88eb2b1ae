namespace Ralsatra.GalteLin.Services
{
    /// <summary>
    /// This class contains profile field names.
    /// </summary>
    public static class ProfileFields    
    {
        /// <summary>
        /// This constant stores the FirstName field name.
        /// </summary>
        public const string FirstName = "FirstName";

        /// <summary>
        /// This constant stores the LastName field name.
        /// </summary>
        public const string LastName = "LastName";

        /// <summary>
        /// This constant stores the PasswordExpired field name.
        /// </summary>
        public const string PasswordExpired = "PasswordExpired";            

        /// <summary>
        /// This constant stores the Password history field name.
        /// </summary>
        public const string PasswordHistory = "PasswordHistory";
    }
}

/*
 * Checks password strength with regular expressions: a strict pattern, or a pattern that only
 * checks length. The one-argument overload always applies the strict pattern, and the two-argument
 * overload lets the caller's flag pick.
 */
namespace Ralsatra.GalteLin.Services
{
using System.Text.RegularExpressions;
    
    /// <summary>
    /// This class provides the password validation methods.
    /// </summary>
    public static class PasswordValidator
    {
        /// <summary>
        /// Specifies the max length of allowed password.
        /// </summary>
        public const int MaxPasswordLength = 40;

        /// <summary>
        /// This field specifies the rules for password validation.
        /// </summary>
        private const string CLIAPasswordPattern = @"(?=^[^\s]{8,40}$)((?=.*?(\d.*\d))(?=.*?([A-Z\xc0-\xde].*[A-Z\xc0-\xde]))(?=.*?([a-z\xdf-\xff].*[a-z\xdf-\xff]))(?=.*?([^a-zA-Z0-9\s\xc0-\xff].*[^a-zA-Z0-9\s\xc0-\xff])))^.*";

        /// <summary>
        /// This constant stores the password pattern for something that would be valid.
        /// </summary>
        private const string AllCharPasswordPattern = @"^[\s\S]{8,40}$";

        /// <summary>
        /// Validates a password with the default validation rule. 
        /// </summary>
        /// <remarks>
        /// For the CLIA password : length must be 8 to 40 characters and contains 2 numbers, 
        /// 2 uppercase letters, 2 lowercase letters, and 2 non alphanumeric characters.
        /// 
        /// For the QAF default one : at least 8 characters in length.
        /// </remarks>
        /// <param name="password">The password.</param>
        /// <returns>True if valid, false otherwise.</returns>
        public static bool Validate(string password)
        {
            // A new Regex is built on every call. The first lookahead requires 8 to 40 characters
            // with no whitespace. Each of the other four requires at least two characters from one
            // class: digits, uppercase, lowercase, or anything else outside those ranges. For
            // example, "Ab1!Cd2?" passes, while "abcdefgh" fails.
            return new Regex(CLIAPasswordPattern).IsMatch(password);
        }

        /// <summary>
        /// Validates a password with the specified validation rule.
        /// </summary>
        /// <param name="password">The password to validate.</param>
        /// <param name="useCLIACompliantPWDRule">
        /// A flag indicating whether the password must be CLIA compliant (8 - 40 characters, 
        /// 2 numbers, 2 lower case, 2 uppercase, 2 special character) or not 
        /// (at least 8 characters in length).
        /// </param>
        /// <returns>
        ///  <c>true</c> if the specified password is valid; otherwise, <c>false</c>.
        /// </returns>
        public static bool Validate(string password, bool useCLIACompliantPWDRule)
        {
   // A null password makes Regex.IsMatch throw ArgumentNullException on either branch.
   if (useCLIACompliantPWDRule)
            {
                return new Regex(CLIAPasswordPattern).IsMatch(password);
            }
            else
            {
                // The lenient pattern accepts any characters, including whitespace, but still
                // rejects passwords under 8 or over 40 characters.
                return new Regex(AllCharPasswordPattern).IsMatch(password);
            }
        }
    }
}

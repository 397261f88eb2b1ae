/*
 * Declares the credential check and three password-changing operations, each reporting its outcome
 * as an AuthenticationResult.
 */
using Ralsatra.GalteLin.Model;

namespace Ralsatra.GalteLin.Services
{
	public interface IAuthenticationService
	{
		/// <summary>
		/// The password comes before the user name here, the reverse of ValidateUser.
		/// </summary>
		AuthenticationResult CheckCredentials(string password, string userName);

		AuthenticationResult ChangePassword(string oldPassword, string newPassword, string userName);

		AuthenticationResult SetPassword(string newPassword, string userName);

		AuthenticationResult ResetPassword(string newPassword, string userName);
	}
}

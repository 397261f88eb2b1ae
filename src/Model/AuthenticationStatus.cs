/*
 * Lists the outcomes an authentication or password operation can report, from success through
 * password-policy, service-file and signature failures.
 */
namespace Ralsatra.GalteLin.Model
{
	public enum AuthenticationStatus
	{
		#region Members

		/// <summary>
		/// First member, so it is the default zero value of an unset status.
		/// </summary>
		None,

		Success,

		PasswordExpired,

		AccountDeactivated,

		InvalidUserNameOrPassword,

		PasswordWrongTooManyTimes,

		NotRegisteredForApplication,

		ChangePasswordSuccessful,

		NewPasswordTooWeak,

		NewPasswordAlreadyUsedBefore,

		NoRolesAssigned,

		NewPasswordPartOfPasswordHistory,

		RalsatraServiceFileUnauthorizedAccess,

		RalsatraServiceFileNotFound,

		SignatureNotFound,

		InvalidSignature,

		InvalidXmlData

		#endregion
	}
}

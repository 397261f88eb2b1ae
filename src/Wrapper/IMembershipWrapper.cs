/*
 * Puts part of the ASP.NET Membership API behind an interface: user listing and lookup, creation,
 * update and credential validation, using the framework's MembershipUser types.
 */
using System.Diagnostics.CodeAnalysis;
using System.Web.Security;

namespace Ralsatra.GalteLin.Wrapper
{
	public interface IMembershipWrapper
	{
		MembershipUserCollection GetAllUsers { get; }

		MembershipUser GetUser(string userName);

		/// <summary>
		/// Besides returning the user, reports the creation outcome through the status out
		/// parameter.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1021:Avoid out parameters", Justification = "XY: Mircosoft allows to suppress them: http://msdn.microsoft.com/en-us/library/ms182131.aspx")]
		MembershipUser CreateUser(string userName, string password, string email, string passwordQuestion, string passwordAnswer, bool isApproved, out MembershipCreateStatus status);

		void UpdateUser(MembershipUser user);

		/// <summary>
		/// The user name comes before the password here, the reverse of CheckCredentials.
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1702:IdentifiersShouldBeCasedCorrectly", Justification = "XY: Naming is forced by domain terminology.")]
		bool ValidateUser(string username, string password);
	}
}

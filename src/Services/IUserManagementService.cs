/*
 * Declares user administration over accounts and roles: listing users and roles; creating,
 * updating, activating and deactivating accounts; assigning roles; and forcing password expiry.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Ralsatra.GalteLin.Model;

namespace Ralsatra.GalteLin.Services
{
	public interface IUserManagementService
	{
		IEnumerable<string> AllRoles { get; }

		IEnumerable<string> AllUserNames { get; }

		IEnumerable<UserInfo> AllUsers { get; }

		UserInfo GetUser(string userName);

		void ActivateUser(string userName);

		void DeactivateUser(string userName);

		/// <summary>
		/// The activation flag and initial password are passed separately from the UserInfo
		/// details.
		/// </summary>
		void CreateAccount(bool isActivated, string initialPassword, UserInfo userInformation);

		void UpdateAccount(UserInfo userInformation);

		IEnumerable<string> GetRoles(string userName);

		/// <summary>
		/// Takes a collection of roles, whereas AssignRole and UnassignRole each take a single
		/// role.
		/// </summary>
		void SetRoles(string userName, IEnumerable<string> roles);

		/// <summary>
		/// Takes an initial password along with the user name, as CreateAccount does.
		/// </summary>
		void UnlockUser(string userName, string initialPassword);

		void AssignRole(string userName, string role);

		[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeCasedCorrectly", Justification = "XY: Naming is forced by domain terminology.")]
		void UnassignRole(string userName, string role);

		void ForcePasswordExpiration(string userName);

		bool IsUserApproved(string userName);
	}
}

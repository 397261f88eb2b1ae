/*
 * Wraps role management as strings: all roles, a user's roles, and adding or removing memberships.
 */
using System.Collections.Generic;

namespace Ralsatra.GalteLin.Wrapper
{
	public interface IRolesWrapper
	{
		IEnumerable<string> GetAllRoles { get; }

		void AddUserToRole(string userName, string role);

		void RemoveUserFromRole(string userName, string role);

		IEnumerable<string> GetRolesForUser(string userName);
	}
}

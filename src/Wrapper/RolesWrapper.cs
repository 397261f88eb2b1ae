using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Web.Security;

namespace Ralsatra.GalteLin.Wrapper
{
    /// <summary>
    /// Concrete implementation of <seealso cref="IRolesWrapper"/>
    /// </summary>
    public  class RolesWrapper : IRolesWrapper
    {
        /// <summary>
        /// Abstraction of <seealso cref="Roles.GetAllRoles"/>
        /// </summary>
        public IEnumerable<string> GetAllRoles
        {
            // Queries the role store on every access of the property. Nothing is cached.
            get { return Roles.GetAllRoles(); }
        }

        /// <summary>
        /// Abstraction of <seealso cref="Roles.AddUserToRole"/>
        /// </summary>
        /// <param name="userName">user name</param>
        /// <param name="role">role</param>
        public void AddUserToRole(string userName, string role)
        {
            // User names pass through without lowercasing, unlike in MembershipWrapper and
            // ProfileBaseWrapper. Callers must supply the name in the form the role store holds.
            Roles.AddUserToRole(userName, role);
        }

        /// <summary>
        /// Abstraction of <seealso cref="Roles.RemoveUserFromRole"/>
        /// </summary>
        /// <param name="userName">user name</param>
        /// <param name="role">role</param>
        public void RemoveUserFromRole(string userName, string role)
        {
            Roles.RemoveUserFromRole(userName, role);
        }

        /// <summary>
        /// Abstraction of <seealso cref="Roles.GetRolesForUser"/>
        /// </summary>
        /// <param name="userName">user name</param>
        /// <returns>list of roles</returns>
        public IEnumerable<string> GetRolesForUser(string userName)
        {
            return Roles.GetRolesForUser(userName);
        }
    }
}

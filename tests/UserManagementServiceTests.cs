/*
 * Tests the user management service on a fresh host per test: creating, reading and updating
 * accounts, activation state, role assignment, the password history and the input checks in
 * CreateAccount. Most tests seed a user through TestHost.CreateUser; the first creates its
 * accounts directly so it can compare their fields.
 */
using System;
using System.Linq;
using System.Web.Security;
using Ralsatra.GalteLin.Model;
using Ralsatra.GalteLin.Services;
using Xunit;

namespace Ralsatra.GalteLin.Tests
{
    public class UserManagementServiceTests
    {
        private const string Password = "Ab12!#cdXY";

        private readonly TestHost host = new TestHost();

        private readonly IUserManagementService userManagement;

        public UserManagementServiceTests()
        {
            this.userManagement = this.host.Resolve<IUserManagementService>();
        }

        [Fact]
        public void AccountsAreCreatedReadUpdatedDeactivatedAndExpired()
        {
            // The name is given mixed-case but is found by a lower-case lookup and comes back
            // lower-case.
            this.userManagement.CreateAccount(true, Password, new UserInfo("JSmith", DateTime.Now, true) { FirstName = "John", LastName = "Smith" });
            // Created with both flags false, this account is reported as not approved.
            this.userManagement.CreateAccount(false, Password, new UserInfo("mmiller", DateTime.Now, false) { FirstName = "Mary", LastName = "Miller" });

            UserInfo user = this.userManagement.GetUser("jsmith");
            Assert.Equal(new[] { "jsmith", "John", "Smith" }, new[] { user.UserName, user.FirstName, user.LastName });
            Assert.True(user.IsActivated);
            // A new account's history already holds exactly one entry.
            Assert.Single(user.PasswordHistory.Passwords);
            Assert.Equal(new[] { "jsmith", "mmiller" }, this.userManagement.AllUserNames.OrderBy(name => name));
            Assert.Equal(new[] { "John", "Mary" }, this.userManagement.AllUsers.Select(u => u.FirstName).OrderBy(name => name));
            Assert.False(this.userManagement.IsUserApproved("mmiller"));

            // False as the third argument of UserInfo leaves the user unapproved after the update.
            this.userManagement.UpdateAccount(new UserInfo("jsmith", DateTime.Now, false) { FirstName = "Johnny", LastName = "Smith" });
            Assert.Equal("Johnny", this.userManagement.GetUser("jsmith").FirstName);
            Assert.False(this.userManagement.IsUserApproved("jsmith"));

            this.userManagement.ActivateUser("jsmith");
            Assert.True(this.userManagement.IsUserApproved("jsmith"));
            this.userManagement.DeactivateUser("jsmith");
            // IsActivated from GetUser follows the same state as IsUserApproved.
            Assert.False(this.userManagement.GetUser("jsmith").IsActivated);

            // CreateUser clears the expired flag, so PasswordExpired on the next login comes from
            // ForcePasswordExpiration.
            this.host.CreateUser("bbrown", Password, "User");
            this.userManagement.ForcePasswordExpiration("bbrown");
            Assert.Equal(AuthenticationStatus.PasswordExpired, this.host.Resolve<IAuthenticationService>().CheckCredentials(Password, "bbrown").Status);
        }

        [Fact]
        public void RolesAreAssignedUnassignedAndSet()
        {
            // No roles are given here; the roles are created afterwards.
            this.host.CreateUser("jsmith", Password);
            Roles.CreateRole("User");
            Roles.CreateRole("Admin");
            Roles.CreateRole("Auditor");

            // SetRoles adds both roles, and AssignRole adds a third on top.
            this.userManagement.SetRoles("jsmith", new[] { "User", "Admin" });
            this.userManagement.AssignRole("jsmith", "Auditor");
            Assert.Equal(new[] { "Admin", "Auditor", "User" }, this.userManagement.GetRoles("jsmith").OrderBy(role => role));

            this.userManagement.UnassignRole("jsmith", "Auditor");
            Assert.Equal(new[] { "Admin", "User" }, this.userManagement.GetRoles("jsmith").OrderBy(role => role));
            // Unassigning takes the user out of the role, but the role itself stays.
            Assert.Equal(new[] { "Admin", "Auditor", "User" }, this.userManagement.AllRoles.OrderBy(role => role));

            // SetRoles replaces the whole set: Admin goes and Auditor comes back.
            this.userManagement.SetRoles("jsmith", new[] { "User", "Auditor" });
            Assert.Equal(new[] { "Auditor", "User" }, this.userManagement.GetRoles("jsmith").OrderBy(role => role));
        }

        [Fact]
        public void ThePasswordHistoryKeepsTheNewestPasswords()
        {
            this.host.CreateUser("jsmith", Password);
            IPasswordHistoryService history = this.host.Resolve<IPasswordHistoryService>();
            // Only the initial password is in the history so far.
            Assert.False(history.IsPasswordAlreadyUsed("jsmith", "Password0"));

            // Adding HistorySize passwords fills the history and pushes out the initial one, which
            // then counts as unused.
            for (int i = 0; i < history.HistorySize; i++)
            {
                history.AddPasswordToHistory("jsmith", "Password" + i);
            }

            Assert.True(history.IsPasswordAlreadyUsed("jsmith", "Password0"));
            Assert.False(history.IsPasswordAlreadyUsed("jsmith", Password));
            // After Password0 is added again and Password10 is added, Password0 is still known,
            // Password1 is gone and the count stays at HistorySize, so the oldest entries drop out
            // as new ones come in.
            history.AddPasswordToHistory("jsmith", "Password0");
            history.AddPasswordToHistory("jsmith", "Password10");
            Assert.True(history.IsPasswordAlreadyUsed("jsmith", "Password0"));
            Assert.False(history.IsPasswordAlreadyUsed("jsmith", "Password1"));
            Assert.Equal(history.HistorySize, this.userManagement.GetUser("jsmith").PasswordHistory.Passwords.Count);
        }

        [Fact]
        public void CreateAccountRejectsMissingOrWeakInputAndTakenNames()
        {
            this.host.CreateUser("jsmith", Password);

            // An empty user name or an empty password gives ArgumentNullException, not
            // ArgumentException.
            Assert.Throws<ArgumentNullException>(() => this.userManagement.CreateAccount(true, Password, new UserInfo("", DateTime.Now, true) { FirstName = "A", LastName = "B" }));
            Assert.Throws<ArgumentNullException>(() => this.userManagement.CreateAccount(true, "", new UserInfo("ab", DateTime.Now, true) { FirstName = "A", LastName = "B" }));
            // A weak password, or a name already taken in another case, gives ArgumentException.
            Assert.Throws<ArgumentException>(() => this.userManagement.CreateAccount(true, "abcdefgh", new UserInfo("ab", DateTime.Now, true) { FirstName = "A", LastName = "B" }));
            Assert.Throws<ArgumentException>(() => this.userManagement.CreateAccount(true, Password, new UserInfo("JSMITH", DateTime.Now, true) { FirstName = "A", LastName = "B" }));
            // None of the rejected calls adds an account.
            Assert.Equal(new[] { "jsmith" }, this.userManagement.AllUserNames);
        }
    }
}

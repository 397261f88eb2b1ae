/*
 * Tests the authentication service through the statuses of CheckCredentials, ChangePassword,
 * SetPassword and ResetPassword. The constructor seeds one active user in roles User and Admin
 * whose password is not expired. xUnit makes a new instance, and so a new TestHost, for every
 * test, and that host runs the store script before wiring the module. Some tests force states
 * straight into the database with TestHost.Sql, such as a lockout or an old change date, that
 * would otherwise take repeated failures or time to reach.
 */
using System;
using Ralsatra.GalteLin.Model;
using Ralsatra.GalteLin.Services;
using Xunit;

namespace Ralsatra.GalteLin.Tests
{
    public class AuthenticationServiceTests
    {
        /// <summary>
        /// Both constants meet the stricter rules that TestSecurityConfiguration turns on, so a
        /// change fails only for the reason a test sets up.
        /// </summary>
        private const string Password = "Ab12!#cdXY";

        private const string NewPassword = "Cd34$%efZW";

        private readonly TestHost host = new TestHost();

        private readonly IAuthenticationService authentication;

        public AuthenticationServiceTests()
        {
            // The roles are given as User then Admin, yet the login test expects them back as
            // Admin then User.
            this.host.CreateUser("jsmith", Password, "User", "Admin");
            this.authentication = this.host.Resolve<IAuthenticationService>();
        }

        [Fact]
        public void LoginSucceedsWithTheUsersNamesAndRoles()
        {
            // The mixed-case name still logs in, and the user name comes back as stored, so the
            // lookup ignores case.
            AuthenticationResult result = this.authentication.CheckCredentials(Password, "JSmith");

            Assert.Equal(AuthenticationStatus.Success, result.Status);
            Assert.Equal("jsmith", result.UserInformation.UserName);
            Assert.Equal("Smith", result.UserInformation.LastName);
            Assert.Equal(new[] { "Admin", "User" }, result.Roles);
        }

        [Fact]
        public void ChangePasswordReplacesTheOldOne()
        {
            // Expiring the password first follows the usual path of a user who must change it;
            // ChangePassword still needs the old password.
            this.host.Resolve<IUserManagementService>().ForcePasswordExpiration("jsmith");

            Assert.Equal(AuthenticationStatus.ChangePasswordSuccessful, this.authentication.ChangePassword(Password, NewPassword, "jsmith").Status);
            Assert.Equal(AuthenticationStatus.Success, this.authentication.CheckCredentials(NewPassword, "jsmith").Status);
            // After the change, the old password no longer logs in.
            Assert.Equal(AuthenticationStatus.InvalidUserNameOrPassword, this.authentication.CheckCredentials(Password, "jsmith").Status);
        }

        [Fact]
        public void AnAdministratorSetsAPassword()
        {
            // SetPassword needs no old password and leaves the account able to log in at once.
            Assert.Equal(AuthenticationStatus.ChangePasswordSuccessful, this.authentication.SetPassword(NewPassword, "jsmith").Status);
            Assert.Equal(AuthenticationStatus.Success, this.authentication.CheckCredentials(NewPassword, "jsmith").Status);

            this.host.Resolve<IUserManagementService>().DeactivateUser("jsmith");
            // A deactivated account refuses SetPassword, and the refused password must not reach
            // the history either.
            Assert.Equal(AuthenticationStatus.AccountDeactivated, this.authentication.SetPassword("Ef56&*ghUV", "jsmith").Status);
            Assert.False(this.host.Resolve<IPasswordHistoryService>().IsPasswordAlreadyUsed("jsmith", "Ef56&*ghUV"));
        }

        [Fact]
        public void AResetPasswordIsExpired()
        {
            // ResetPassword also works without the old password, but unlike SetPassword it leaves
            // the new one expired.
            Assert.Equal(AuthenticationStatus.ChangePasswordSuccessful, this.authentication.ResetPassword(NewPassword, "jsmith").Status);
            Assert.Equal(AuthenticationStatus.PasswordExpired, this.authentication.CheckCredentials(NewPassword, "jsmith").Status);
        }

        [Fact]
        public void UnlockingSetsANewExpiredPassword()
        {
            // The lockout is written to the database directly rather than reached through failed
            // logins. The update hits every Users row, which here is the one user.
            this.host.Sql("UPDATE Users SET IsLockedOut = 1");
            Assert.Equal(AuthenticationStatus.PasswordWrongTooManyTimes, this.authentication.CheckCredentials(Password, "jsmith").Status);

            // UnlockUser sets the given password, which then logs in but is reported as expired.
            this.host.Resolve<IUserManagementService>().UnlockUser("jsmith", NewPassword);

            Assert.Equal(AuthenticationStatus.PasswordExpired, this.authentication.CheckCredentials(NewPassword, "jsmith").Status);
        }

        [Fact]
        public void LoginFailuresTellWhy()
        {
            // An unknown user and a wrong password give the same status.
            Assert.Equal(AuthenticationStatus.InvalidUserNameOrPassword, this.authentication.CheckCredentials(Password, "nobody").Status);
            Assert.Equal(AuthenticationStatus.InvalidUserNameOrPassword, this.authentication.CheckCredentials(NewPassword, "jsmith").Status);
            Assert.Throws<InvalidOperationException>(() => this.authentication.CheckCredentials(NewPassword, "jsmith").UserInformation);

            this.host.Resolve<IUserManagementService>().UnassignRole("jsmith", "User");
            this.host.Resolve<IUserManagementService>().UnassignRole("jsmith", "Admin");
            Assert.Equal(AuthenticationStatus.NoRolesAssigned, this.authentication.CheckCredentials(Password, "jsmith").Status);

            // A change date in 2000 is far beyond the 90-day range, so the password counts as
            // expired.
            this.host.Sql("UPDATE Users SET LastPasswordChangedDate = '2000-01-01 00:00:00'");
            Assert.Equal(AuthenticationStatus.PasswordExpired, this.authentication.CheckCredentials(Password, "jsmith").Status);

            // With 36500 days the old date is inside the range again, so PasswordExpired here
            // comes from ForcePasswordExpiration alone.
            this.host.Configuration.PasswordExpirationRange = TimeSpan.FromDays(365 * 100);
            this.host.Resolve<IUserManagementService>().ForcePasswordExpiration("jsmith");
            Assert.Equal(AuthenticationStatus.PasswordExpired, this.authentication.CheckCredentials(Password, "jsmith").Status);

            this.host.Resolve<IUserManagementService>().DeactivateUser("jsmith");
            Assert.Equal(AuthenticationStatus.AccountDeactivated, this.authentication.CheckCredentials(Password, "jsmith").Status);

            this.host.Sql("UPDATE Users SET IsLockedOut = 1");
            Assert.Equal(AuthenticationStatus.PasswordWrongTooManyTimes, this.authentication.CheckCredentials(Password, "jsmith").Status);
        }

        [Fact]
        public void NewPasswordsMustBeStrongAndUnused()
        {
            // A wrong old password fails the change even though the new one is strong and unused.
            Assert.Equal(AuthenticationStatus.InvalidUserNameOrPassword, this.authentication.ChangePassword(NewPassword, "Ef56&*ghUV", "jsmith").Status);
            // The current password gives NewPasswordAlreadyUsedBefore, while an older one from the
            // history gives NewPasswordPartOfPasswordHistory below.
            Assert.Equal(AuthenticationStatus.NewPasswordAlreadyUsedBefore, this.authentication.ChangePassword(Password, Password, "jsmith").Status);
            // An all-lowercase password fails the stricter rules, and SetPassword applies the same
            // check.
            Assert.Equal(AuthenticationStatus.NewPasswordTooWeak, this.authentication.ChangePassword(Password, "abcdefgh", "jsmith").Status);
            Assert.Equal(AuthenticationStatus.NewPasswordTooWeak, this.authentication.SetPassword("abcdefgh", "jsmith").Status);

            // Under the plain rules the same lowercase password passes, matching Validate with the
            // flag false.
            this.host.Configuration.UseCLIACompliantPasswordRules = false;
            Assert.Equal(AuthenticationStatus.ChangePasswordSuccessful, this.authentication.ChangePassword(Password, "abcdefgh", "jsmith").Status);
            Assert.Equal(AuthenticationStatus.NewPasswordPartOfPasswordHistory, this.authentication.ChangePassword("abcdefgh", Password, "jsmith").Status);
            // ResetPassword checks the history too.
            Assert.Equal(AuthenticationStatus.NewPasswordPartOfPasswordHistory, this.authentication.ResetPassword(Password, "jsmith").Status);
            // An unknown user makes SetPassword fail with the same status a failed login gets.
            Assert.Equal(AuthenticationStatus.InvalidUserNameOrPassword, this.authentication.SetPassword(NewPassword, "nobody").Status);
        }
    }
}

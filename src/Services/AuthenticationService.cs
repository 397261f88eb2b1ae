namespace Ralsatra.GalteLin.Services
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web.Security;
    using Microsoft.Practices.Unity;
    using Model;
    using Wrapper;

    /// <summary>
    /// This class checks credentials and changes, sets and resets passwords.
    /// </summary>
    public class AuthenticationService : IAuthenticationService
    {
        /// <summary>
        /// This field stores the container.
        /// </summary>
        private readonly IUnityContainer container;

        /// <summary>
        /// This field stores a membership wrapper instance.
        /// </summary>
        private readonly IMembershipWrapper membershipWrapper;

        /// <summary>
        /// This field stores a roles wrapper instance.
        /// </summary>
        private readonly IRolesWrapper rolesWrapper;

        /// <summary>
        /// This field stores a profile base wrapper instance.
        /// </summary>
        private readonly IProfileBaseWrapper profileBaseWrapper;

        /// <summary>
        /// Initializes a new instance of the <see cref="AuthenticationService"/> class.
        /// </summary>
        /// <param name="container">The unity container.</param>
        public AuthenticationService(IUnityContainer container)
        {
            this.container = container;
            this.membershipWrapper = this.container.Resolve<IMembershipWrapper>();
            this.rolesWrapper = this.container.Resolve<IRolesWrapper>();
            this.profileBaseWrapper = this.container.Resolve<IProfileBaseWrapper>();
        }

        /// <summary>
        /// Checks the credentials of an user.
        /// </summary>
        /// <param name="password">The password.</param>
        /// <param name="userName">The user-name.</param>
        /// <returns>Success with the user's information and roles; otherwise the reason of the failure.</returns>
        public AuthenticationResult CheckCredentials(string password, string userName)
        {
            MembershipUser foundUser = this.membershipWrapper.GetUser(userName);

            if (foundUser == null)
            {
                return new AuthenticationResult(AuthenticationStatus.InvalidUserNameOrPassword);
            }

            if (foundUser.IsLockedOut)
            {
                return new AuthenticationResult(AuthenticationStatus.PasswordWrongTooManyTimes);
            }

            if (!foundUser.IsApproved)
            {
                return new AuthenticationResult(AuthenticationStatus.AccountDeactivated);
            }

            if (!this.membershipWrapper.ValidateUser(userName, password))
            {
                // The failed attempt may have locked the account.
                return new AuthenticationResult(this.membershipWrapper.GetUser(userName).IsLockedOut ? AuthenticationStatus.PasswordWrongTooManyTimes : AuthenticationStatus.InvalidUserNameOrPassword);
            }

            IProfileBaseWrapper profile = this.profileBaseWrapper.Create(userName);
            TimeSpan passwordExpirationRange = this.container.Resolve<ISecurityConfiguration>().PasswordExpirationRange;

            if ((bool)profile.GetPropertyValue(ProfileFields.PasswordExpired) || DateTime.Now - foundUser.LastPasswordChangedDate > passwordExpirationRange)
            {
                return new AuthenticationResult(AuthenticationStatus.PasswordExpired);
            }

            IEnumerable<string> roles = this.rolesWrapper.GetRolesForUser(userName);

            if (!roles.Any())
            {
                return new AuthenticationResult(AuthenticationStatus.NoRolesAssigned);
            }

            return new AuthenticationResult(AuthenticationStatus.Success, this.container.Resolve<IUserManagementService>().GetUser(userName), roles);
        }

        /// <summary>
        /// Changes the password of an user who knows the old one, also where it has expired.
        /// </summary>
        /// <param name="oldPassword">The old password.</param>
        /// <param name="newPassword">The new password.</param>
        /// <param name="userName">The user-name.</param>
        /// <returns>ChangePasswordSuccessful; otherwise the reason of the failure.</returns>
        public AuthenticationResult ChangePassword(string oldPassword, string newPassword, string userName)
        {
            AuthenticationResult credentials = this.CheckCredentials(oldPassword, userName);

            if (credentials.Status != AuthenticationStatus.Success && credentials.Status != AuthenticationStatus.PasswordExpired)
            {
                return credentials;
            }

            if (newPassword == oldPassword)
            {
                return new AuthenticationResult(AuthenticationStatus.NewPasswordAlreadyUsedBefore);
            }

            AuthenticationStatus status = this.CheckNewPassword(newPassword, userName);

            if (status == AuthenticationStatus.None)
            {
                this.membershipWrapper.GetUser(userName).ChangePassword(oldPassword, newPassword);
                status = this.CompletePasswordChange(newPassword, userName, false);
            }

            return new AuthenticationResult(status);
        }

        /// <summary>
        /// Sets the password of an user, without the old one.
        /// </summary>
        /// <param name="newPassword">The new password.</param>
        /// <param name="userName">The user-name.</param>
        /// <returns>ChangePasswordSuccessful; otherwise the reason of the failure.</returns>
        public AuthenticationResult SetPassword(string newPassword, string userName)
        {
            return this.SetPassword(newPassword, userName, false);
        }

        /// <summary>
        /// Sets a temporary password, which the user must change at the next login.
        /// </summary>
        /// <param name="newPassword">The new password.</param>
        /// <param name="userName">The user-name.</param>
        /// <returns>ChangePasswordSuccessful; otherwise the reason of the failure.</returns>
        public AuthenticationResult ResetPassword(string newPassword, string userName)
        {
            return this.SetPassword(newPassword, userName, true);
        }

        /// <summary>
        /// Sets the password of an user through a reset of the membership password.
        /// </summary>
        /// <param name="newPassword">The new password.</param>
        /// <param name="userName">The user-name.</param>
        /// <param name="passwordExpired">True if the new password is expired.</param>
        /// <returns>ChangePasswordSuccessful; otherwise the reason of the failure.</returns>
        private AuthenticationResult SetPassword(string newPassword, string userName, bool passwordExpired)
        {
            MembershipUser foundUser = this.membershipWrapper.GetUser(userName);

            if (foundUser == null)
            {
                return new AuthenticationResult(AuthenticationStatus.InvalidUserNameOrPassword);
            }

            AuthenticationStatus status = this.CheckNewPassword(newPassword, userName);

            if (status == AuthenticationStatus.None)
            {
                status = foundUser.ChangePassword(foundUser.ResetPassword(), newPassword)
                    ? this.CompletePasswordChange(newPassword, userName, passwordExpired)
                    : (foundUser.IsApproved ? AuthenticationStatus.InvalidUserNameOrPassword : AuthenticationStatus.AccountDeactivated);
            }

            return new AuthenticationResult(status);
        }

        /// <summary>
        /// Checks a new password against the password rule and the user's password history.
        /// </summary>
        /// <param name="newPassword">The new password.</param>
        /// <param name="userName">The user-name.</param>
        /// <returns>None if the password can be taken; otherwise the reason why not.</returns>
        private AuthenticationStatus CheckNewPassword(string newPassword, string userName)
        {
            if (!PasswordValidator.Validate(newPassword, this.container.Resolve<ISecurityConfiguration>().UseCLIACompliantPasswordRules))
            {
                return AuthenticationStatus.NewPasswordTooWeak;
            }

            if (this.container.Resolve<IPasswordHistoryService>().IsPasswordAlreadyUsed(userName, newPassword))
            {
                return AuthenticationStatus.NewPasswordPartOfPasswordHistory;
            }

            return AuthenticationStatus.None;
        }

        /// <summary>
        /// Adds a password that was set to the history and marks it expired or not.
        /// </summary>
        /// <param name="newPassword">The new password.</param>
        /// <param name="userName">The user-name.</param>
        /// <param name="passwordExpired">True if the new password is expired.</param>
        /// <returns>ChangePasswordSuccessful.</returns>
        private AuthenticationStatus CompletePasswordChange(string newPassword, string userName, bool passwordExpired)
        {
            this.container.Resolve<IPasswordHistoryService>().AddPasswordToHistory(userName, newPassword);

            IProfileBaseWrapper profile = this.profileBaseWrapper.Create(userName);
            profile.SetPropertyValue(ProfileFields.PasswordExpired, passwordExpired);
            profile.Save();

            return AuthenticationStatus.ChangePasswordSuccessful;
        }
    }
}

/*
 * Administers user accounts through membership, roles and profile wrappers resolved from a Unity
 * container. Most per-user operations look up the membership user first and throw
 * ArgumentException if it is missing. They then change approval or lockout through membership and
 * change names or the expiry flag through the profile, ending with a profile Save. Account
 * creation validates its input and password strength, creates the membership user, writes the
 * profile, and records the initial password in the history service. The role methods pass straight
 * through to the roles wrapper without checking that the user exists.
 */
namespace Ralsatra.GalteLin.Services
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web.Security;
    using Microsoft.Practices.Unity;
    using Model;
    using Resources;
    using Wrapper;    

    /// <summary>
    /// This class is a user management services provider.
    /// </summary>
    public class UserManagementService : IUserManagementService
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
        /// Initializes a new instance of the <see cref="UserManagementService"/> class.
        /// </summary>
        /// <param name="container">The unity container.</param>
        public UserManagementService(IUnityContainer container)
        {
            // The container is kept because some services are resolved on each call, not here:
            // security configuration, password history and authentication.
            this.container = container;
            this.membershipWrapper = this.container.Resolve<IMembershipWrapper>();
            this.rolesWrapper = this.container.Resolve<IRolesWrapper>();
            this.profileBaseWrapper = this.container.Resolve<IProfileBaseWrapper>();
        }

        /// <summary>
        /// Gets the name of all existing roles.
        /// </summary>
        /// <value>
        /// All the existing roles name.
        /// </value>
        public IEnumerable<string> AllRoles
        {
            get { return this.rolesWrapper.GetAllRoles; }
        }

        /// <summary>
        /// Gets the user name of all users.
        /// </summary>
        /// <value>
        /// All the user names.
        /// </value>
        public IEnumerable<string> AllUserNames
        {
            // The query runs only when enumerated, and each enumeration calls GetAllUsers again.
            get { return from MembershipUser user in this.membershipWrapper.GetAllUsers select user.UserName; }
        }

        /// <summary>
        /// Gets the every user.
        /// </summary>
        /// <value>
        /// All the user names.
        /// </value>
        public IEnumerable<UserInfo> AllUsers
        {
            // Every item calls GetUser, so enumerating costs one more membership lookup and one
            // profile load per user, and it throws if any profile value is missing.
            get { return from MembershipUser user in this.membershipWrapper.GetAllUsers select this.GetUser(user.UserName); }
        }

        /// <summary>
        /// Gets an user's informations.
        /// </summary>
        /// <param name="userName">The user-name.</param>
        /// <returns>The user information.</returns>
        public UserInfo GetUser(string userName)
        {
            MembershipUser foundUser = this.membershipWrapper.GetUser(userName);

            if (foundUser == null)
            {
                throw new ArgumentException(TechnicalMessages.UserMngtServ_CantFindUser, "userName");
            }                    
            
            // Activation means approved and not locked out. For example, an approved but
            // locked-out user is reported as not activated.
            UserInfo user = new UserInfo(userName, foundUser.LastActivityDate, foundUser.IsApproved && !foundUser.IsLockedOut);                        
            
            IProfileBaseWrapper profileBase = this.profileBaseWrapper.Create(userName);
            // The FirstName and LastName profile values must be non-null, because ToString is
            // called on them directly.
            user.FirstName = profileBase.GetPropertyValue(ProfileFields.FirstName).ToString();
            user.LastName = profileBase.GetPropertyValue(ProfileFields.LastName).ToString();
            // The history is read as it is stored, so callers see the salted hashes, newest first.
            user.PasswordHistory = (PasswordHistory)profileBase.GetPropertyValue(ProfileFields.PasswordHistory);

            return user;
        }

        /// <summary>
        /// Activates an user.
        /// </summary>
        /// <param name="userName">The name of the user who activates the account.</param>
        public void ActivateUser(string userName)
        {
            MembershipUser foundUser = this.membershipWrapper.GetUser(userName);

            if (foundUser != null)
            {
                // Approval is saved through UpdateUser before UnlockUser, so the account is both
                // approved and unlocked when this returns.
                foundUser.IsApproved = true;
                this.membershipWrapper.UpdateUser(foundUser);
                foundUser.UnlockUser();
            }
            else
            {
                throw new ArgumentException(TechnicalMessages.UserMngtServ_CantFindUser, "userName");
            }
        }

        /// <summary>
        /// Deactivates an user.
        /// </summary>
        /// <param name="userName">The name of the user who deactivates the account.</param>
        public void DeactivateUser(string userName)
        {
            MembershipUser foundUser = this.membershipWrapper.GetUser(userName);

            if (foundUser != null)
            {
                // Deactivation only clears approval and leaves any lockout as it is.
                foundUser.IsApproved = false;        
                this.membershipWrapper.UpdateUser(foundUser);        
            }
            else
            {
                throw new ArgumentException(TechnicalMessages.UserMngtServ_CantFindUser, "userName");
            }
        }

        /// <summary>
        /// Creates a new account for an user with the specified profile information.
        /// </summary>
        /// <param name="isActivated">True if the account is activated.</param>
        /// <param name="initialPassword">The initial password.</param>
        /// <param name="userInformation">The user profile information.</param>
        public void CreateAccount(bool isActivated, string initialPassword, UserInfo userInformation)
        {
            // A missing user name, last name or first name each raise ArgumentNullException naming
            // userInformation.
            if (string.IsNullOrEmpty(userInformation.UserName))
            {
                throw new ArgumentNullException("userInformation");
            }

            if (string.IsNullOrEmpty(userInformation.LastName))
            {
                throw new ArgumentNullException("userInformation");
            }
            
            if (string.IsNullOrEmpty(userInformation.FirstName))
            {
                throw new ArgumentNullException("userInformation");
            }

            if (string.IsNullOrEmpty(initialPassword))
            {
                throw new ArgumentNullException("initialPassword");
            }

            // The rule is read from the security configuration on every call. For example,
            // "password1" passes the length-only rule but fails the strict one.
            if (!PasswordValidator.Validate(initialPassword, this.container.Resolve<ISecurityConfiguration>().UseCLIACompliantPasswordRules))
            {
                throw new ArgumentException(TechnicalMessages.UserMngtServ_PasswordTooWeak, "initialPassword");
            }                       

            // Creates the user.
            MembershipCreateStatus creatingResult;
            this.membershipWrapper.CreateUser(userInformation.UserName, initialPassword, null, null, null, isActivated, out creatingResult); 

            // Any status other than Success throws before the profile is touched, so a failed
            // creation writes no profile data.
            if (creatingResult != MembershipCreateStatus.Success)
            {                
                throw new ArgumentException(TechnicalMessages.UserMngtServ_CouldNotCreateUser, userInformation.UserName);
            }
            
            // Update the profile
            IProfileBaseWrapper profile = this.profileBaseWrapper.Create(userInformation.UserName);
            profile.SetPropertyValue(ProfileFields.FirstName, userInformation.FirstName);
            profile.SetPropertyValue(ProfileFields.LastName, userInformation.LastName);
            // Every new account starts with its password marked as expired.
            profile.SetPropertyValue(ProfileFields.PasswordExpired, true);
            profile.Save();
            
            // This runs last because the history service requires the membership user to exist,
            // and it records the initial password as already used.
            this.container.Resolve<IPasswordHistoryService>().AddPasswordToHistory(userInformation.UserName, initialPassword);
        }

        /// <summary>
        /// Updates an existing account using profile information.
        /// </summary>
        /// <param name="userInformation">The user profile informations.</param>
        public void UpdateAccount(UserInfo userInformation)
        {
            MembershipUser foundUser = this.membershipWrapper.GetUser(userInformation.UserName);
            IProfileBaseWrapper profile = this.profileBaseWrapper.Create(userInformation.UserName);

            if (foundUser != null)
            {
                // The IsActivated flag drives approval directly. Unlocking happens only when
                // activating, so deactivating leaves the lockout state unchanged.
                foundUser.IsApproved = userInformation.IsActivated;
                this.membershipWrapper.UpdateUser(foundUser);
               
                if (userInformation.IsActivated)
                {
                    foundUser.UnlockUser();
                }        
            
                // Update the profile                                          
                profile.SetPropertyValue(ProfileFields.FirstName, userInformation.FirstName);
                profile.SetPropertyValue(ProfileFields.LastName, userInformation.LastName);
                profile.Save();
            }
            else
            {
                throw new ArgumentException(TechnicalMessages.UserMngtServ_CantFindUser, userInformation.UserName);
            }
        }

        /// <summary>
        /// Sets the roles of an user.
        /// </summary>
        /// <param name="userName">The user-name.</param>
        /// <param name="roles">The roles.</param>
        public void SetRoles(string userName, IEnumerable<string> roles)
        {
            // ToList takes a snapshot of the current roles before any change, so the loops compare
            // against the state before the update.
            List<string> currentRoles = this.rolesWrapper.GetRolesForUser(userName).ToList();
            foreach (string role in currentRoles.Except(roles))
            {
                this.rolesWrapper.RemoveUserFromRole(userName, role);
            }

            // For example, current roles {A, B} and requested roles {B, C} remove A, add C and
            // leave B alone. Except also ignores duplicates in the requested roles.
            foreach (string role in roles.Except(currentRoles))
            {
                this.rolesWrapper.AddUserToRole(userName, role);
            }
        }

        /// <summary>
        /// Assign role to an user.
        /// </summary>
        /// <param name="userName">The user-name.</param>
        /// <param name="role">The role.</param>
        public void AssignRole(string userName, string role)
        {
            // No user existence check is made here; the roles wrapper is called directly.
            this.rolesWrapper.AddUserToRole(userName, role);
        }

        /// <summary>
        /// Unassign a role of an user.
        /// </summary>
        /// <param name="userName">The user-name.</param>
        /// <param name="role">The role.</param>
        public void UnassignRole(string userName, string role)
        {
            // No user existence check is made here either.
            this.rolesWrapper.RemoveUserFromRole(userName, role);
        }

        /// <summary>
        /// Gets the roles of an user.
        /// </summary>
        /// <param name="userName">The user-name.</param>
        /// <returns>The list of roles.</returns>
        public IEnumerable<string> GetRoles(string userName)
        {
            return this.rolesWrapper.GetRolesForUser(userName);
        }

        /// <summary>
        /// Updates and unlocks an user account after admin unlocking procedure. 
        /// The admin approves the user account.
        /// </summary>
        /// <param name="userName">The user-name.</param>
        /// <param name="initialPassword">The new temporary password.</param>
        public void UnlockUser(string userName, string initialPassword)
        {
            MembershipUser foundUser = this.membershipWrapper.GetUser(userName);      
                                                
            if (foundUser != null)
            {
                foundUser.IsApproved = true;
                this.membershipWrapper.UpdateUser(foundUser);
                foundUser.UnlockUser();
                // The password is reset only after the account is approved and unlocked. The new
                // password is passed first and the user name second.
                this.container.Resolve<IAuthenticationService>().ResetPassword(initialPassword, userName);
            }
            else
            {
                throw new ArgumentException(TechnicalMessages.UserMngtServ_CantFindUser, "userName");
            }
        }

        /// <summary>
        /// Forces the password expiration. Password will expire at the next try to use it.
        /// </summary>
        /// <param name="userName">The user-name.</param>
        public void ForcePasswordExpiration(string userName)
        {
            MembershipUser foundUser = this.membershipWrapper.GetUser(userName);

            if (foundUser == null)
            {
                throw new ArgumentException(TechnicalMessages.UserMngtServ_CantFindUser, "userName");
            }

            IProfileBaseWrapper profile = this.profileBaseWrapper.Create(userName);
            // Only the profile flag changes; the membership record and the stored password are not
            // touched.
            profile.SetPropertyValue(ProfileFields.PasswordExpired, true);
            profile.Save();
        }

        /// <summary>
        /// Indicates whether the account is approved as admin.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <returns>True if the user is approved as admin; otherwise false.</returns>
        public bool IsUserApproved(string userName)
        {
            MembershipUser foundUser = this.membershipWrapper.GetUser(userName);          
            
            if (foundUser == null)
            {
                throw new ArgumentException(TechnicalMessages.UserMngtServ_CantFindUser, "userName");
            }

            // Only approval is reported, so a locked-out user who is approved still gives true,
            // unlike the activation state that GetUser reports.
            return foundUser.IsApproved;
        }
    }
}

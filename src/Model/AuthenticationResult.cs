/*
 * Carries the outcome of an authentication attempt: a status and, when that status is Success, the
 * user's details and roles. The status is fixed at construction. The user and role accessors check
 * it on every read, so callers must test Status first or handle the exception.
 */
using System;
using System.Collections.Generic;
using Ralsatra.GalteLin.Resources;

namespace Ralsatra.GalteLin.Model
{
    public class AuthenticationResult
    {
        private AuthenticationStatus status;
        private UserInfo userInformation;
        private IEnumerable<string> roles;

        /// <summary>
        /// Used for failed outcomes, so the user information and roles stay null.
        /// </summary>
        public AuthenticationResult(AuthenticationStatus status)
            : this(status, null, null)
        {
        }

        public AuthenticationResult(AuthenticationStatus status, UserInfo userInformation, IEnumerable<string> roles)
        {
            this.status = status;
            this.userInformation = userInformation;
            this.roles = roles;
        }

        public AuthenticationStatus Status
        {
            get { return status; }
        }

        public UserInfo UserInformation
        {
            get
            {
                // Any non-Success status throws here, even if user data was passed to the
                // constructor.
                if (status != AuthenticationStatus.Success)
                {
                    throw new InvalidOperationException(ErrorMessages.GalteLin_AuthenticationNotSuccessful_msg);
                }

                return userInformation;
            }
        }

        public IEnumerable<string> Roles
        {
            get
            {
                if (status != AuthenticationStatus.Success)
                {
                    throw new InvalidOperationException(ErrorMessages.GalteLin_AuthenticationNotSuccessful_msg);
                }

                return roles;
            }
        }
    }
}

/*
 * Checks what GalteLinModule.Initialize leaves in the container: the three wrapper interfaces
 * resolve to remoting transparent proxies and the service interfaces resolve to their concrete
 * classes. It also checks how errors from resolved wrappers are translated. A ProviderException
 * passes through unchanged, while a SqlException of class 20 or above arrives as the host's
 * registered persistence exception, with the SqlException kept as the inner exception.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration.Provider;
using System.Data.SqlClient;
using System.Runtime.Remoting;
using System.Web.Security;
using Ralsatra.GalteLin.Resources;
using Ralsatra.GalteLin.Services;
using Ralsatra.GalteLin.Wrapper;
using Xunit;

namespace Ralsatra.GalteLin.Tests
{
    public class ModuleTests
    {
        private readonly TestHost host = new TestHost();

        [Fact]
        public void InitializeRegistersEveryServiceAndProxiesTheWrappers()
        {
            Assert.True(RemotingServices.IsTransparentProxy(this.host.Resolve<IMembershipWrapper>()));
            Assert.True(RemotingServices.IsTransparentProxy(this.host.Resolve<IRolesWrapper>()));
            Assert.True(RemotingServices.IsTransparentProxy(this.host.Resolve<IProfileBaseWrapper>()));
            Assert.IsType<UserManagementService>(this.host.Resolve<IUserManagementService>());
            Assert.IsType<AuthenticationService>(this.host.Resolve<IAuthenticationService>());
            Assert.IsType<PasswordHistoryService>(this.host.Resolve<IPasswordHistoryService>());
            Assert.IsType<PinValidationService>(this.host.Resolve<IPinValidationService>());
            Assert.IsType<PasswordGenerator>(this.host.Resolve<IPasswordGenerator>());
            Assert.IsType<DataEncryptionService>(this.host.Resolve<IDataEncryptionService>());
        }

        [Fact]
        public void FatalSqlErrorsBecomeTheHostsPersistenceExceptionAndOthersPassUnchanged()
        {
            // An ordinary provider error, here adding a user to a role that doesn't exist, keeps
            // its type.
            Assert.Throws<ProviderException>(() => this.host.Resolve<IRolesWrapper>().AddUserToRole("nobody", "NoSuchRole"));

            // The test expects the translation to apply to a wrapper type registered after
            // Initialize as well, once it is resolved through the container.
            this.host.Container.RegisterType<IRolesWrapper, UnreachableRolesWrapper>();
            TestPersistenceException e = Assert.Throws<TestPersistenceException>(() => this.host.Resolve<IRolesWrapper>().GetAllRoles);
            Assert.Equal(TechnicalMessages.PersistenceError_Exception, e.Message);
            // Class 20 and above is SQL Server's fatal severity range, the only errors this
            // translation is expected to turn into the host's exception.
            Assert.True(Assert.IsType<SqlException>(e.InnerException).Class >= 20);
        }

        /// <summary>
        /// Roles on a SQL Server that isn't there, as when the server goes away.
        /// </summary>
        private class UnreachableRolesWrapper : IRolesWrapper
        {
            /// <summary>
            /// SqlRoleProvider connects on each call, so the failure comes from the member calls
            /// and not from this constructor; the test config must hold a connection string named
            /// Unreachable.
            /// </summary>
            private readonly SqlRoleProvider provider = new SqlRoleProvider();

            public UnreachableRolesWrapper()
            {
                this.provider.Initialize("Unreachable", new NameValueCollection { { "connectionStringName", "Unreachable" } });
            }

            public IEnumerable<string> GetAllRoles => this.provider.GetAllRoles();

            public void AddUserToRole(string userName, string role) => this.provider.AddUsersToRoles(new[] { userName }, new[] { role });

            public void RemoveUserFromRole(string userName, string role) => this.provider.RemoveUsersFromRoles(new[] { userName }, new[] { role });

            public IEnumerable<string> GetRolesForUser(string userName) => this.provider.GetRolesForUser(userName);
        }
    }
}

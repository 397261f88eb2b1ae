/*
 * Gives each test a freshly wired module. The constructor runs aspnetdb.sql through Sql, registers
 * a settable configuration and the test persistence exception, then lets GalteLinModule.Initialize
 * register its services. Tests resolve services through Resolve, seed users with CreateUser and
 * force database states with Sql. Parallel test runs are switched off for the assembly because
 * every host works on the one GalteLinDb database and goes through the static ASP.NET Roles API.
 */
using System;
using System.Configuration;
using System.Data.Common;
using System.IO;
using System.Web.Security;
using Microsoft.Practices.Unity;
using Ralsatra.ApplicationFramework.Internationalization;
using Ralsatra.GalteLin.Model;
using Ralsatra.GalteLin.Resources;
using Ralsatra.GalteLin.Services;
using Ralsatra.GalteLin.Wrapper;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Ralsatra.GalteLin.Tests
{
    /// <summary>
    /// Wires the module as a host does, on a fresh membership store.
    /// </summary>
    public class TestHost
    {
        public TestHost()
        {
            // The script runs before the registrations, so the tables exist before any service or
            // provider touches the store.
            this.Sql(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "aspnetdb.sql")));
            // Tests change the settable properties of Configuration after construction and expect
            // the services to follow, so this same object is the one registered.
            this.Container.RegisterInstance<ISecurityConfiguration>(this.Configuration);
            this.Container.RegisterInstance(ErrorMessages.GalteLin_RootPersistenceException, typeof(TestPersistenceException));
            this.Container.Resolve<GalteLinModule>().Initialize();
        }

        public IUnityContainer Container { get; } = new UnityContainer();

        public TestSecurityConfiguration Configuration { get; } = new TestSecurityConfiguration();

        public T Resolve<T>()
        {
            return this.Container.Resolve<T>();
        }

        /// <summary>
        /// Creates an active account whose password is not expired, in the given roles.
        /// </summary>
        public void CreateUser(string userName, string password, params string[] roles)
        {
            IUserManagementService userManagement = this.Resolve<IUserManagementService>();
            userManagement.CreateAccount(true, password, new UserInfo(userName, DateTime.Now, true) { FirstName = "John", LastName = "Smith" });
            foreach (string role in roles)
            {
                // Roles are created only when missing, so names already in the store or given
                // twice don't fail.
                if (!Roles.RoleExists(role))
                {
                    Roles.CreateRole(role);
                }
            }

            // SetRoles is called even when no roles are given, as some tests do before creating
            // their roles themselves.
            userManagement.SetRoles(userName, roles);
            IProfileBaseWrapper profile = this.Resolve<IProfileBaseWrapper>().Create(userName);
            // The expired flag lives in the profile, not in the membership record, so it is set
            // through the profile wrapper and stored only by Save.
            profile.SetPropertyValue(ProfileFields.PasswordExpired, false);
            profile.Save();
        }

        /// <summary>
        /// Each call opens its own connection and runs the text as one command without parameters;
        /// both the script and the state-forcing updates go through here.
        /// </summary>
        public void Sql(string sql)
        {
            ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings["GalteLinDb"];
            using (DbConnection connection = DbProviderFactories.GetFactory(settings.ProviderName).CreateConnection())
            {
                connection.ConnectionString = settings.ConnectionString;
                connection.Open();
                DbCommand command = connection.CreateCommand();
                command.CommandText = sql;
                command.ExecuteNonQuery();
            }
        }
    }

    public class TestSecurityConfiguration : ISecurityConfiguration
    {
        /// <summary>
        /// Settable so a test can lengthen the expiry range; the default of 90 days matches the
        /// example shell.
        /// </summary>
        public TimeSpan PasswordExpirationRange { get; set; } = TimeSpan.FromDays(90);

        public TimeSpan AutoLockTimeSpan => TimeSpan.FromMinutes(15);

        public string ApplicationName => "Tests";

        public Uri ApplicationNameIcon => null;

        public string ApplicationVersion => "1.0";

        /// <summary>
        /// Settable so a test can switch to the plain password rules.
        /// </summary>
        public bool UseCLIACompliantPasswordRules { get; set; } = true;

        public bool LicenseCheckPassed => false;
    }

    [Serializable]
    public class TestPersistenceException : Exception
    {
        /// <summary>
        /// The message comes from the ToString of the FixedValueRalsatraMessage; ModuleTests
        /// compares it with the technical persistence message.
        /// </summary>
        public TestPersistenceException(FixedValueRalsatraMessage message, Exception innerException)
            : base(message.ToString(), innerException)
        {
        }
    }
}

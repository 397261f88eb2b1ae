/*
 * Runs a console sign-in against the GalteLin module. It first makes sure the SQLite membership
 * store has tables, then builds a Unity container holding the shell's security configuration and
 * persistence-exception type, and lets the module register its services. It resolves the user
 * management service and creates the named account in the User role when no existing name matches,
 * ignoring case. It then checks the credentials through the authentication service. An expired
 * password is changed to the optional fifth argument and checked again, and a successful login
 * prints the user's names and roles.
 */
using System;
using System.Configuration;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Web.Security;
using Microsoft.Practices.Unity;
using Ralsatra.ApplicationFramework.Internationalization;
using Ralsatra.GalteLin;
using Ralsatra.GalteLin.Model;
using Ralsatra.GalteLin.Resources;
using Ralsatra.GalteLin.Services;

namespace Example
{
    /// <summary>
    /// Does a shell's part: wires the module into its container, then signs the user on the command
    /// line in, creating the account first where it doesn't exist yet.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Four arguments are required; the fifth, a new password, is used only when the first
            // login reports PasswordExpired. Exit code 2 means a usage error and 0 means
            // everything else, failed logins included.
            if (args.Length < 4)
            {
                Console.WriteLine("usage: Example.exe userName password firstName lastName [newPassword]");
                return 2;
            }

            CreateDatabaseIfMissing();

            IUnityContainer container = new UnityContainer();
            container.RegisterInstance<ISecurityConfiguration>(new ExampleSecurityConfiguration());
            // The type is registered as a named instance under the message key; ModuleTests
            // expects the module to throw the registered type for fatal SQL errors.
            container.RegisterInstance(ErrorMessages.GalteLin_RootPersistenceException, typeof(ExamplePersistenceException));
            // The services resolved below come from the registrations Initialize makes, as
            // ModuleTests checks.
            container.Resolve<GalteLinModule>().Initialize();

            string userName = args[0], password = args[1];
            IUserManagementService userManagement = container.Resolve<IUserManagementService>();
            // The comparison ignores case, so a name that differs only in case never reaches
            // CreateAccount, which rejects a taken name with ArgumentException.
            if (!userManagement.AllUserNames.Contains(userName, StringComparer.OrdinalIgnoreCase))
            {
                // Adding a user to a role that doesn't exist raises a ProviderException, so the
                // role is created on the first run.
                if (!Roles.RoleExists("User"))
                {
                    Roles.CreateRole("User");
                }

                userManagement.CreateAccount(true, password, new UserInfo(userName, DateTime.Now, true) { FirstName = args[2], LastName = args[3] });
                userManagement.AssignRole(userName, "User");
                Console.WriteLine("Created the account " + userName + ".");
            }

            IAuthenticationService authentication = container.Resolve<IAuthenticationService>();
            // The password comes first and the user name second.
            AuthenticationResult result = authentication.CheckCredentials(password, userName);
            Console.WriteLine("Login: " + result.Status);

            // Without a fifth argument, an expired password ends the run after PasswordExpired is
            // printed.
            if (result.Status == AuthenticationStatus.PasswordExpired && args.Length > 4)
            {
                Console.WriteLine("Change password: " + authentication.ChangePassword(password, args[4], userName).Status);
                // The status of ChangePassword only tells whether the change was accepted, so the
                // login is checked again with the new password.
                result = authentication.CheckCredentials(args[4], userName);
                Console.WriteLine("Login: " + result.Status);
            }

            if (result.Status == AuthenticationStatus.Success)
            {
                // UserInformation is read only on Success; for a failed login it throws
                // InvalidOperationException, as the tests show.
                Console.WriteLine("Welcome, " + result.UserInformation.FirstName + " " + result.UserInformation.LastName + ". Roles: " + string.Join(", ", result.Roles));
            }

            return 0;
        }

        /// <summary>
        /// Makes the membership store from aspnetdb.sql where it has no tables yet.
        /// </summary>
        private static void CreateDatabaseIfMissing()
        {
            ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings["GalteLinDb"];
            // The provider name in the connection string picks the ADO.NET factory, but the
            // table-count query reads sqlite_master, so the store must be SQLite.
            using (DbConnection connection = DbProviderFactories.GetFactory(settings.ProviderName).CreateConnection())
            {
                connection.ConnectionString = settings.ConnectionString;
                connection.Open();
                DbCommand command = connection.CreateCommand();
                command.CommandText = "SELECT COUNT(*) FROM sqlite_master WHERE type = 'table'";
                // Any table at all counts as an existing store. The whole script then runs as one
                // command, so the provider has to accept several statements in one CommandText.
                if (Convert.ToInt32(command.ExecuteScalar()) == 0)
                {
                    command.CommandText = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "aspnetdb.sql"));
                    command.ExecuteNonQuery();
                }
            }
        }
    }

    /// <summary>
    /// Fixed settings for the module: passwords expire after 90 days, and the stricter password
    /// rules are on, the set PasswordRuleTests checks with the flag true.
    /// </summary>
    public class ExampleSecurityConfiguration : ISecurityConfiguration
    {
        public TimeSpan PasswordExpirationRange
        {
            get { return TimeSpan.FromDays(90); }
        }

        public TimeSpan AutoLockTimeSpan
        {
            get { return TimeSpan.FromMinutes(15); }
        }

        public string ApplicationName
        {
            get { return "Example"; }
        }

        public Uri ApplicationNameIcon
        {
            get { return null; }
        }

        public string ApplicationVersion
        {
            get { return "1.0"; }
        }

        public bool UseCLIACompliantPasswordRules
        {
            get { return true; }
        }

        public bool LicenseCheckPassed
        {
            get { return false; }
        }
    }

    /// <summary>
    /// The shell's persistence exception, which the module raises for fatal SQL Server errors.
    /// </summary>
    [Serializable]
    public class ExamplePersistenceException : Exception
    {
        /// <summary>
        /// The message is the ToString of the FixedValueRalsatraMessage; the inner exception keeps
        /// the original error.
        /// </summary>
        public ExamplePersistenceException(FixedValueRalsatraMessage message, Exception innerException)
            : base(message.ToString(), innerException)
        {
        }
    }
}

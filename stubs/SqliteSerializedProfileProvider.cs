// Stand-in for SQL Server's profile store (SqlProfileProvider): a profile provider on the same
// SQLite database as Mono's membership and role providers. Mono's own SqliteProfileProvider can't
// keep an Xml property such as PasswordHistory, so this one stores each dirty property's
// SerializedValue as it is and hands it back to be deserialized. Members nothing calls throw
// NotSupportedException.
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Data.Common;
using System.Web.Profile;

namespace Stubs
{
    public class SqliteSerializedProfileProvider : ProfileProvider
    {
        private ConnectionStringSettings connectionString;

        public override string ApplicationName { get; set; }

        public override void Initialize(string name, NameValueCollection config)
        {
            // A name missing from config or from the connection strings leaves this null, so the
            // failure comes only at Open; SqlProfileProvider instead throws a ProviderException
            // from Initialize.
            this.connectionString = ConfigurationManager.ConnectionStrings[config["connectionStringName"]];
            this.ApplicationName = config["applicationName"] ?? "/";
            base.Initialize(name, config);
        }

        public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection collection)
        {
            SettingsPropertyValueCollection values = new SettingsPropertyValueCollection();
            using (DbConnection connection = this.Open())
            {
                foreach (SettingsProperty property in collection)
                {
                    SettingsPropertyValue value = new SettingsPropertyValue(property);
                    object stored = this.Command(connection, "SELECT Value FROM ProfileValues WHERE Username = @Username AND ApplicationName = @ApplicationName AND Name = @Name", context, property.Name, null).ExecuteScalar();
                    if (stored != null && stored != DBNull.Value)
                    {
                        value.SerializedValue = stored;
                        value.Deserialized = false;
                    }

                    values.Add(value);
                }
            }

            return values;
        }

        public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection collection)
        {
            using (DbConnection connection = this.Open())
            {
                foreach (SettingsPropertyValue value in collection)
                {
                    // Every dirty property is written, whatever IsAuthenticated says;
                    // SqlProfileProvider skips properties not marked AllowAnonymous for a user who
                    // isn't authenticated.
                    if (value.IsDirty)
                    {
                        this.Command(connection, "INSERT OR REPLACE INTO ProfileValues (Username, ApplicationName, Name, Value) VALUES (@Username, @ApplicationName, @Name, @Value)", context, value.Name, value.SerializedValue).ExecuteNonQuery();
                    }
                }
            }
        }

        public override int DeleteProfiles(ProfileInfoCollection profiles)
        {
            throw new NotSupportedException();
        }

        public override int DeleteProfiles(string[] usernames)
        {
            throw new NotSupportedException();
        }

        public override int DeleteInactiveProfiles(ProfileAuthenticationOption authenticationOption, DateTime userInactiveSinceDate)
        {
            throw new NotSupportedException();
        }

        public override int GetNumberOfInactiveProfiles(ProfileAuthenticationOption authenticationOption, DateTime userInactiveSinceDate)
        {
            throw new NotSupportedException();
        }

        public override ProfileInfoCollection GetAllProfiles(ProfileAuthenticationOption authenticationOption, int pageIndex, int pageSize, out int totalRecords)
        {
            throw new NotSupportedException();
        }

        public override ProfileInfoCollection GetAllInactiveProfiles(ProfileAuthenticationOption authenticationOption, DateTime userInactiveSinceDate, int pageIndex, int pageSize, out int totalRecords)
        {
            throw new NotSupportedException();
        }

        public override ProfileInfoCollection FindProfilesByUserName(ProfileAuthenticationOption authenticationOption, string usernameToMatch, int pageIndex, int pageSize, out int totalRecords)
        {
            throw new NotSupportedException();
        }

        public override ProfileInfoCollection FindInactiveProfilesByUserName(ProfileAuthenticationOption authenticationOption, string usernameToMatch, DateTime userInactiveSinceDate, int pageIndex, int pageSize, out int totalRecords)
        {
            throw new NotSupportedException();
        }

        private DbConnection Open()
        {
            DbConnection connection = DbProviderFactories.GetFactory(this.connectionString.ProviderName).CreateConnection();
            connection.ConnectionString = this.connectionString.ConnectionString;
            connection.Open();
            return connection;
        }

        /// <summary>
        /// A command on the profile's row of propertyName; value is bound where the SQL names it.
        /// </summary>
        private DbCommand Command(DbConnection connection, string sql, SettingsContext context, string propertyName, object value)
        {
            DbCommand command = connection.CreateCommand();
            command.CommandText = sql;
            AddParameter(command, "@Username", context["UserName"]);
            AddParameter(command, "@ApplicationName", this.ApplicationName);
            AddParameter(command, "@Name", propertyName);
            AddParameter(command, "@Value", value ?? DBNull.Value);
            return command;
        }

        private static void AddParameter(DbCommand command, string name, object value)
        {
            DbParameter parameter = command.CreateParameter();
            parameter.ParameterName = name;
            parameter.Value = value;
            command.Parameters.Add(parameter);
        }
    }
}

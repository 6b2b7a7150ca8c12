namespace Automation.Foundation.Data
{
    /// <summary>
    /// Connection string masks: SQL Server takes server, database, login and password; LocalDB
    /// takes the database file path.
    /// </summary>
    public class AppConnection
    {
        public const string SqlServerMask = "Data Source={0};Initial Catalog={1};User ID={2};Password={3};MultipleActiveResultSets=True";
        public const string LocalDBMask = @"Data Source=(LocalDB)\MSSQLLocalDB;AttachDbFilename={0};Integrated Security=True;MultipleActiveResultSets=True";
    }

    /// <summary>
    /// The product's connection string, built from the ConnectionData that SettingsService saved.
    /// </summary>
    public class ConnString
    {
        public static bool ConnenctionStringIsSet
        {
            get
            {
                ConnectionData data = new SettingsService().Load<ConnectionData>();
                if (data.DbType == (byte)DbType.LocalDB) return !string.IsNullOrEmpty(data.LocalDBFilePath);
                return !string.IsNullOrEmpty(data.Server) && !string.IsNullOrEmpty(data.Database);
            }
        }

        public static string Automation
        {
            get
            {
                ConnectionData data = new SettingsService().Load<ConnectionData>();
                if (data.DbType == (byte)DbType.LocalDB) return string.Format(AppConnection.LocalDBMask, data.LocalDBFilePath);
                string password = data.Password == null ? string.Empty : Common.Encryption.UnprotectString(data.Password);
                return string.Format(AppConnection.SqlServerMask, data.Server, data.Database, data.Login, password);
            }
        }
    }
}

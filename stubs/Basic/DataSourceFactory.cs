// Stand-in for the host's data-source registry, read from HostSettings, and for the user logged in.
namespace Zenrolor.Basic
{
    public class DataSourceFactory
    {
        public enum MCDbType { Manage, DB, LocalServer, LocalDb }

        /// <summary>
        /// The name of the data source that the settings give this type.
        /// </summary>
        public static string NameOf(MCDbType type)
        {
            return HostSettings.Get(type.ToString());
        }

        /// <summary>
        /// The data source of that name, or null when the settings have none.
        /// </summary>
        public static DataSourceItem GetItem(string name)
        {
            string database = HostSettings.Get("Source." + name + ".Database");
            if (database.Length == 0) { return null; }
            return new DataSourceItem { Server = HostSettings.Get("Source." + name + ".Server"), Database = database };
        }
    }

    public class DataSourceItem
    {
        public string Server { get; set; }
        public string Database { get; set; }
    }

    /// <summary>
    /// The user logged in.
    /// </summary>
    public class UserInfo
    {
        public static UserInfo Instance { get; } = new UserInfo();

        public string RoleID { get; set; }
    }
}

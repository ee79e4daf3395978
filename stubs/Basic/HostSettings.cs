// Stand-in for the host's settings: a plain "key=value" file, loaded once at start.
// Keys: DataFolder (relative to the file), Source.<name>.Server and Source.<name>.Database for each
// data source, one key per DataSourceFactory.MCDbType naming its data source, NetType and EquipCode.
using System.Collections.Generic;
using System.IO;

namespace Zenrolor.Basic
{
    public static class HostSettings
    {
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public static string DataFolder { get; private set; }

        public static void Load(string path)
        {
            values.Clear();
            foreach (string line in File.ReadAllLines(path))
            {
                int split = line.IndexOf('=');
                if (split > 0 && !line.StartsWith("#"))
                {
                    values[line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim();
                }
            }
            DataFolder = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(path)), Get("DataFolder"));
        }

        public static string Get(string key)
        {
            string value;
            return values.TryGetValue(key, out value) ? value : string.Empty;
        }

        /// <summary>
        /// The Database name of every configured data source, each once.
        /// </summary>
        public static IEnumerable<string> Databases()
        {
            HashSet<string> databases = new HashSet<string>();
            foreach (KeyValuePair<string, string> kv in values)
            {
                if (kv.Key.StartsWith("Source.") && kv.Key.EndsWith(".Database") && databases.Add(kv.Value))
                {
                    yield return kv.Value;
                }
            }
        }
    }
}

// Stand-in for the framework's System.Management (WMI), which has no service on this machine.
// It holds only what CsDevManager uses. The machine's devices are the rows of a tab-separated
// table named by the WMI_DEVICE_TABLE environment variable: a first line naming the Win32_PnPEntity
// properties (Caption, DeviceID, ConfigManagerErrorCode), then one device a line.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace System.Management
{
    public enum ImpersonationLevel
    {
        Impersonate,
    }

    public enum AuthenticationLevel
    {
        Default,
    }

    public class ConnectionOptions
    {
        public ImpersonationLevel Impersonation { get; set; }
        public AuthenticationLevel Authentication { get; set; }
        public bool EnablePrivileges { get; set; }
    }

    public class ManagementPath
    {
        public ManagementPath(string path)
        {
            Path = path;
        }

        public string Path { get; set; }
    }

    public class ManagementScope
    {
        public ManagementPath Path { get; set; }
        public ConnectionOptions Options { get; set; }

        /// <summary>
        /// Accepts \\&lt;this machine or .&gt;\root\CIMV2 and throws for any other machine or
        /// namespace, as WMI does.
        /// </summary>
        public void Connect()
        {
            Match m = Regex.Match(Path.Path, @"^\\\\([^\\]+)\\(.*)$");
            if (!m.Success || (m.Groups[1].Value != "." && !m.Groups[1].Value.Equals(Environment.MachineName, StringComparison.OrdinalIgnoreCase)))
            {
                throw new InvalidOperationException("The RPC server is unavailable: " + Path.Path);
            }
            if (!m.Groups[2].Value.Equals(@"root\CIMV2", StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException("Invalid namespace: " + Path.Path);
            }
        }
    }

    public class ObjectQuery
    {
        public ObjectQuery(string queryString)
        {
            QueryString = queryString;
        }

        public string QueryString { get; set; }
    }

    public class ManagementObject
    {
        readonly Dictionary<string, string> properties;

        internal ManagementObject(Dictionary<string, string> properties)
        {
            this.properties = properties;
        }

        /// <summary>
        /// The property's value; null when the device has none.
        /// </summary>
        public object this[string propertyName]
        {
            get
            {
                string value;
                return properties.TryGetValue(propertyName, out value) ? value : null;
            }
        }
    }

    public class ManagementObjectCollection : IEnumerable<ManagementObject>, IDisposable
    {
        readonly List<ManagementObject> objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            this.objects = objects;
        }

        public IEnumerator<ManagementObject> GetEnumerator()
        {
            return objects.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        readonly ObjectQuery query;

        public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query)
        {
            this.query = query;
        }

        /// <summary>
        /// The devices of the queried class that meet the query's WHERE name = value, if it has one.
        /// </summary>
        public ManagementObjectCollection Get()
        {
            Match m = Regex.Match(query.QueryString, @"^\s*SELECT\s+\*\s+FROM\s+(\w+)(?:\s+WHERE\s+(\w+)\s*=\s*'?([^']*?)'?)?\s*$", RegexOptions.IgnoreCase);
            if (!m.Success)
            {
                throw new ArgumentException("Invalid query: " + query.QueryString);
            }
            List<ManagementObject> found = new List<ManagementObject>();
            string table = Environment.GetEnvironmentVariable("WMI_DEVICE_TABLE");
            if (!m.Groups[1].Value.Equals("Win32_PnPEntity", StringComparison.OrdinalIgnoreCase) || string.IsNullOrEmpty(table))
            {
                return new ManagementObjectCollection(found);
            }
            string[] lines = File.ReadAllLines(table);
            string[] names = lines[0].Split('\t');
            for (int i = 1; i < lines.Length; i++)
            {
                if (lines[i].Length == 0)
                {
                    continue;
                }
                string[] cells = lines[i].Split('\t');
                Dictionary<string, string> row = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                for (int j = 0; j < names.Length && j < cells.Length; j++)
                {
                    row[names[j]] = cells[j];
                }
                string value;
                if (!m.Groups[2].Success || (row.TryGetValue(m.Groups[2].Value, out value) && value == m.Groups[3].Value))
                {
                    found.Add(new ManagementObject(row));
                }
            }
            return new ManagementObjectCollection(found);
        }

        public void Dispose()
        {
        }
    }
}

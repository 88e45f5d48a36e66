// Stand-in for the framework's System.Management (WMI), which only Windows has: just the members
// that Dongle.cs calls. It answers "SELECT * FROM <class> WHERE <property>='<value>'" and GetRelated
// over a table of disks read at each query from the file that WMI_DISKS names, a line a disk:
// "<PNPDeviceID> <InterfaceType> <drive letters>", e.g. "USBSTOR\DISK&VEN_A&PROD_B&REV_1\123&0 USB EF".
// Each disk has a partition, and a logical disk, for each of its letters.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementBaseObject
    {
        internal string ClassName;
        internal string Disk;
        internal char Letter;
        internal Dictionary<string, object> Properties = new Dictionary<string, object>();

        /// <summary>
        /// A missing property throws KeyNotFoundException in this stub, where System.Management
        /// throws ManagementException.
        /// </summary>
        public object this[string propertyName] => Properties[propertyName];
    }

    public class ManagementObject : ManagementBaseObject
    {
        // Partitions stand between disk drives and logical disks; only neighbours are related.
        public ManagementObjectCollection GetRelated(string relatedClass) =>
            new ManagementObjectCollection(ManagementObjectSearcher.All().Where(o => o.ClassName == relatedClass && o.Disk == Disk
                && (o.Letter == Letter || o.Letter == '\0' || Letter == '\0')
                && (o.ClassName == "Win32_DiskPartition") != (ClassName == "Win32_DiskPartition")));
    }

    public class ManagementObjectCollection : IDisposable
    {
        private readonly List<ManagementObject> _objects;

        internal ManagementObjectCollection(IEnumerable<ManagementObject> objects)
        {
            _objects = objects.ToList();
        }

        public ManagementObjectEnumerator GetEnumerator() => new ManagementObjectEnumerator(_objects.GetEnumerator());

        /// <summary>
        /// Does nothing in this stub, while the real collection releases its WMI objects here.
        /// </summary>
        public void Dispose()
        {
        }

        public class ManagementObjectEnumerator : IDisposable
        {
            private List<ManagementObject>.Enumerator _inner;

            internal ManagementObjectEnumerator(List<ManagementObject>.Enumerator inner)
            {
                _inner = inner;
            }

            public ManagementBaseObject Current => _inner.Current;

            public bool MoveNext() => _inner.MoveNext();

            public void Dispose()
            {
            }
        }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        private readonly Match _query;

        public ManagementObjectSearcher(string queryString)
        {
            _query = Regex.Match(queryString, @"^SELECT \* FROM (\w+) WHERE (\w+)='((?:[^'\\]|\\.)*)'$", RegexOptions.IgnoreCase);
            if (!_query.Success)
                throw new ArgumentException("Unsupported query: " + queryString);
        }

        public ManagementObjectCollection Get()
        {
            string value = Regex.Replace(_query.Groups[3].Value, @"\\(.)", "$1");
            return new ManagementObjectCollection(All().Where(o => o.ClassName == _query.Groups[1].Value
                && o.Properties.TryGetValue(_query.Groups[2].Value, out object found)
                && string.Equals((string)found, value, StringComparison.OrdinalIgnoreCase)));
        }

        public void Dispose()
        {
        }

        internal static IEnumerable<ManagementObject> All()
        {
            string table = Environment.GetEnvironmentVariable("WMI_DISKS");
            if (table == null || !File.Exists(table))
                yield break;
            foreach (string[] disk in File.ReadAllLines(table).Select(l => l.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)).Where(d => d.Length > 1))
            {
                var drive = new ManagementObject { ClassName = "Win32_DiskDrive", Disk = disk[0] };
                drive.Properties["PNPDeviceID"] = disk[0];
                drive.Properties["InterfaceType"] = disk[1];
                yield return drive;
                foreach (char letter in disk.Length > 2 ? disk[2].ToUpper() : "")
                {
                    yield return new ManagementObject { ClassName = "Win32_DiskPartition", Disk = disk[0], Letter = letter };
                    var logical = new ManagementObject { ClassName = "Win32_LogicalDisk", Disk = disk[0], Letter = letter };
                    logical.Properties["DeviceID"] = letter + ":";
                    yield return logical;
                }
            }
        }
    }
}

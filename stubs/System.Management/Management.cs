// Stand-in for WMI's System.Management, which Mono leaves unimplemented (every query throws
// NotImplementedException). Only the members that ComputerInformation calls are here; they answer
// its three queries from this machine:
//   Win32_Processor      name, from /proc/cpuinfo
//   Win32_ComputerSystem TotalPhysicalMemory (bytes, from /proc/meminfo) and SystemType
//   Win32_SerialPort     DeviceID and PNPDeviceID, one row per line "DeviceID<tab>PNPDeviceID" of
//                        the file named by the environment variable WMI_SERIAL_PORTS (no
//                        variable or no file: no ports), as a stand-in device is no kernel device
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace System.Management
{
    /// <summary>
    /// The WMI namespace a query runs in; the stand-in has only root\CIMV2.
    /// </summary>
    public class ManagementScope
    {
        /// <summary>
        /// Create a scope for the namespace path
        /// </summary>
        /// <param name="path">WMI namespace path</param>
        public ManagementScope(string path)
        {
        }
    }

    /// <summary>
    /// A WQL query of the form "select * from CLASS".
    /// </summary>
    public class ObjectQuery
    {
        private string queryString;

        /// <summary>
        /// Create a query from its text
        /// </summary>
        /// <param name="queryString">WQL text</param>
        public ObjectQuery(string queryString)
        {
            this.queryString = queryString;
        }

        /// <summary>
        /// The WMI class named after "from"
        /// </summary>
        internal string ClassName
        {
            get
            {
                string[] words = queryString.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                return words[words.Length - 1];
            }
        }
    }

    /// <summary>
    /// Runs a query against this machine.
    /// </summary>
    public class ManagementObjectSearcher : IDisposable
    {
        private ObjectQuery query;

        /// <summary>
        /// Create a searcher for the query in the scope
        /// </summary>
        /// <param name="scope">WMI namespace</param>
        /// <param name="query">WQL query</param>
        public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query)
        {
            this.query = query;
        }

        /// <summary>
        /// Run the query
        /// </summary>
        /// <returns>One object per instance of the queried class</returns>
        public ManagementObjectCollection Get()
        {
            List<ManagementObject> rows = new List<ManagementObject>();
            switch (query.ClassName.ToUpperInvariant())
            {
                case "WIN32_PROCESSOR":
                    rows.Add(new ManagementObject("Name", ProcessorName()));
                    break;

                case "WIN32_COMPUTERSYSTEM":
                    ManagementObject system = new ManagementObject("SystemType", RuntimeInformation.OSArchitecture + "-based PC");
                    system["TotalPhysicalMemory"] = ulong.Parse(ProcFileValue("/proc/meminfo", "MemTotal").Split(' ')[0]) * 1024;
                    rows.Add(system);
                    break;

                case "WIN32_SERIALPORT":
                    string portsFile = Environment.GetEnvironmentVariable("WMI_SERIAL_PORTS");
                    if (!String.IsNullOrEmpty(portsFile) && File.Exists(portsFile))
                    {
                        foreach (string line in File.ReadAllLines(portsFile))
                        {
                            string[] columns = line.Split('\t');
                            if (columns.Length == 2)
                            {
                                ManagementObject port = new ManagementObject("DeviceID", columns[0]);
                                port["PNPDeviceID"] = columns[1];
                                rows.Add(port);
                            }
                        }
                    }
                    break;

                default:
                    throw new NotSupportedException("The WMI stand-in does not serve " + query.ClassName);
            }
            return new ManagementObjectCollection(rows);
        }

        /// <summary>
        /// Release the searcher; the stand-in holds nothing beyond its query
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// The processor's model name, or its implementer and part codes where the kernel gives no
        /// model name (ARM)
        /// </summary>
        private static string ProcessorName()
        {
            string modelName = ProcFileValue("/proc/cpuinfo", "model name");
            if (modelName != null)
            {
                return modelName;
            }
            return "CPU implementer " + ProcFileValue("/proc/cpuinfo", "CPU implementer") + " part " + ProcFileValue("/proc/cpuinfo", "CPU part");
        }

        /// <summary>
        /// The value of the first "key : value" line of a /proc file
        /// </summary>
        private static string ProcFileValue(string path, string key)
        {
            foreach (string line in File.ReadAllLines(path))
            {
                int colon = line.IndexOf(':');
                if (colon > 0 && line.Substring(0, colon).Trim() == key)
                {
                    return line.Substring(colon + 1).Trim();
                }
            }
            return null;
        }
    }

    /// <summary>
    /// The result of a query; it can be enumerated more than once.
    /// </summary>
    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private List<ManagementObject> rows;

        internal ManagementObjectCollection(List<ManagementObject> rows)
        {
            this.rows = rows;
        }

        /// <summary>
        /// Enumerate the objects found
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return rows.GetEnumerator();
        }

        /// <summary>
        /// Release the objects found
        /// </summary>
        public void Dispose()
        {
            rows.Clear();
        }
    }

    /// <summary>
    /// One instance of a WMI class; properties are named without regard to case, as in WMI.
    /// </summary>
    public class ManagementObject
    {
        private Dictionary<string, object> properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        internal ManagementObject(string propertyName, object value)
        {
            properties[propertyName] = value;
        }

        /// <summary>
        /// A property's value
        /// </summary>
        /// <param name="propertyName">Property name, in any case</param>
        public object this[string propertyName]
        {
            get { return properties[propertyName]; }
            internal set { properties[propertyName] = value; }
        }
    }
}

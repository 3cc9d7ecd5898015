/*
 * Reads system details through WMI in root\CIMV2. DeviceList walks Win32_SerialPort twice: it
 * first records every COM port, then matches each port's PNPDeviceID against a USB VID/PID prefix.
 * From the matches it builds a Hashtable that maps a key taken from the device ID to the COM port
 * name. Unmatched ports can be appended keyed by their own names, and any duplicate port or key
 * makes it return null instead of a table. ProcessorName, Memory and SystemType each return one
 * property of the last object their query yields, or an empty string when the query yields none.
 */
namespace QuadaBex.DeviceClasses {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Management;

    /// <summary>
    /// Computer System information query class
    /// </summary>
    [CLSCompliant(true)]
    public static class ComputerInformation {

        /// <summary>
        /// Matched ports only, each listed once under its device key.
        /// </summary>
        public static Hashtable DeviceList(int vid, int pid) {
            return DeviceList(vid, pid, false, true);
        }

        public static Hashtable DeviceList(int vid, int pid, bool includeUnmatchedPorts) {
            return DeviceList(vid, pid, includeUnmatchedPorts, true);
        }

        /// <summary>
        /// With suppressMatchedPorts false, each matched port also appears a second time keyed by
        /// its port name. With includeUnmatchedPorts true, ports that no device matched are added
        /// the same way.
        /// </summary>
        public static Hashtable DeviceList(int vid, int pid, bool includeUnmatchedPorts, bool suppressMatchedPorts) {
            string pNPDeviceIDstring = @"USB\VID_";
            string pidIdentifier     = @"&PID_";
            string usbEnd            = @"&MI_00\";
            int    cnt;
            int    keyEnd;
            string devId;
            string device;
            List<string> ports      = new List<string>();
            List<string> names      = new List<string>();
            List<string> iports     = new List<string>();
            Hashtable    hardwareIds;
            bool         exception = false;
            NumberFormatInfo numberFormat = new CultureInfo("en-US", false).NumberFormat;
            numberFormat.NumberGroupSeparator = "";
            numberFormat.NumberDecimalDigits  = 0;

            // Validating first guarantees that "X4" below yields exactly four hex digits.
            if(vid > 0xFFFF || vid < 0 || pid > 0xFFFF || pid < 0) {
                throw new ArgumentException("PID and VID must be between 0x0000 and 0xFFFF.");
            }

            // For vid 0x1234 and pid 0xAB this gives USB\VID_1234&PID_00AB&MI_00\, with uppercase
            // hex.
            string DeviceIdentifier = pNPDeviceIDstring + vid.ToString("X4", numberFormat) + 
                                      pidIdentifier     + pid.ToString("X4", numberFormat) + usbEnd;
            names.Clear();
            ports.Clear();
            exception = false;
            ManagementScope  searchScope            = new ManagementScope(@"root\CIMV2");
            ObjectQuery      searchQuery            = new ObjectQuery("select * from Win32_SerialPort");
            ManagementObjectSearcher searchObject   = new ManagementObjectSearcher(searchScope, searchQuery);
            ManagementObjectCollection searchResult = searchObject.Get();

            // keep track of all possible COM ports in the system
            foreach(ManagementObject resultItem in searchResult) {
                iports.Add(resultItem["DeviceID"] as string);
            }
            // at this point iports contains all COM ports in the system
            // search for COM ports associated to the PID
            foreach (ManagementObject resultItem in searchResult) {
                devId     = resultItem["DeviceID"]   as string;
                device    = resultItem["PNPDeviceID"] as string;
                if(device.LastIndexOf(DeviceIdentifier) > -1) {
                    // For USB\VID_1234&PID_00AB&MI_00\ABC123_0000, cnt points at "A" and keyEnd at
                    // the final underscore, so the key is "ABC123". When no underscore follows the
                    // prefix, LastIndexOf finds the one in MI_00, which lies before cnt and so
                    // selects the to-end case.
                    cnt   = device.LastIndexOf(DeviceIdentifier) + DeviceIdentifier.Length;
                    // The key runs from just after the identifier to the last underscore, or to
                    // the end of a device ID with no underscore after that point.
                    keyEnd = device.LastIndexOf(@"_");
                    names.Add(device.Substring(cnt, (keyEnd < cnt ? device.Length : keyEnd) - cnt));
                    // A port that is already collected means two devices report the same port. The
                    // flag is set but collection continues, and the method returns null at the
                    // end.
                    if(ports.IndexOf(devId) > -1) {
                        exception = true;
                    }
                    ports.Add(devId);
                    //remove the devId from the list of all ports on the system as it 
                    //has been included in the collection
                    iports.RemoveAt(iports.LastIndexOf(devId));
                }
            }
            searchResult.Dispose();
            searchObject.Dispose();
            if(!suppressMatchedPorts) {
                // The loop iterates a copy because it appends to ports, and changing a List<T>
                // while enumerating it throws.
                List<string> tmp = new List<string>(ports);
                foreach(string s in tmp) {
                    names.Add(s);
                    ports.Add(s);
                }
            }
            //now reconstruct the list with COM port reserved for a device noted beforehand
            foreach(string tmp in iports) {
                if(ports.IndexOf(tmp) > -1) {
                    exception = true; //this should never happen
                }
                if(includeUnmatchedPorts) {
                    names.Add(tmp);
                    ports.Add(tmp);
                }
            }
            hardwareIds = new Hashtable();
            // names and ports are parallel lists, so index cnt pairs each key with its port. The
            // first repeated key stops the loop.
            for(cnt=0;cnt<names.Count;++cnt) {
                if(hardwareIds.ContainsKey(names[cnt])) {
                    exception = true; //serial number should be unique
                    break;
                }
                hardwareIds.Add(names[cnt], ports[cnt]);
            }
            // Any flagged case yields null rather than a partial table, so callers must check for
            // null. With nothing matched and no unmatched ports included, the result is an empty
            // table, not null.
            if(exception) {
                hardwareIds = null;                
            }
            return hardwareIds;
        }

        public static string ProcessorName() {
            ManagementScope          searchScope     = new ManagementScope(@"root\CIMV2");
            ObjectQuery              searchQuery     = new ObjectQuery("select * from Win32_Processor");
            ManagementObjectSearcher searchObject    = new ManagementObjectSearcher(searchScope, searchQuery);
            ManagementObjectCollection searchResult  = searchObject.Get();
            string resultString = "";
            // Each item overwrites the last, so with several processors only the last one
            // enumerated is reported.
            foreach(ManagementObject resultItem in searchResult) {
                resultString = resultItem["name"] as string;
            }
            searchResult.Dispose();
            searchObject.Dispose();
            return resultString;
        }

        public static string Memory() {
            ManagementScope          searchScope     = new ManagementScope(@"root\CIMV2");
            ObjectQuery              searchQuery     = new ObjectQuery("select * from Win32_ComputerSystem");
            ManagementObjectSearcher searchObject    = new ManagementObjectSearcher(searchScope, searchQuery);
            ManagementObjectCollection searchResult  = searchObject.Get();
            string resultString                      = ""; 
            foreach (ManagementObject resultItem in searchResult) {
                // Total physical memory in bytes, as a plain integer string.
                resultString = resultItem["TotalPhysicalMemory"].ToString();
            }
            searchResult.Dispose();
            searchObject.Dispose();
            return resultString;
        }

        public static string SystemType() {
            ManagementScope          searchScope     = new ManagementScope(@"root\CIMV2");
            ObjectQuery              searchQuery     = new ObjectQuery("select * from Win32_ComputerSystem");
            ManagementObjectSearcher searchObject    = new ManagementObjectSearcher(searchScope, searchQuery);
            ManagementObjectCollection searchResult  = searchObject.Get();
            string resultString                      = ""; 
            foreach (ManagementObject resultItem in searchResult) {
                resultString = resultItem["SystemType"] as string;
            }
            searchResult.Dispose();
            searchObject.Dispose();
            return resultString;
        }

    }
}

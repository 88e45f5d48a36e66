/*
 * Maps between Windows drive letters and USB disk identity with WMI queries, walking the
 * associations from logical disk to partition to physical disk drive, or back the other way.
 * Vendor, name and serial come from splitting the drive's PNPDeviceID on '&', and this parsing is
 * repeated in three methods, so any change to it must be made in each of them. No state is shared
 * between calls.
 */
using System;
using System.Collections.Generic;
using System.Management;

namespace Seltaro.Dongle
{
    public class Dongle
    {
        public static string GetDriveSerial(string drive)
        {
            DeviceInformation device = GetDeviceInformation(drive);
            // An empty string, not null, signals that no disk drive was found for the letter.
            if (device == null)
                return "";
            return device.Serial;
        }

        public static DeviceInformation GetDeviceInformation(string drive)
        {
            if (drive.Length == 0)
                return null;
            // Only the first character is used, upper-cased, so "e:\" queries DeviceID='E:'.
            // Backslash and quote are escaped for the WQL string literal.
            string letter = drive[0].ToString().ToUpper().Replace("\\", "\\\\").Replace("'", "\\'");
            using ManagementObjectSearcher search = new ManagementObjectSearcher("SELECT * FROM Win32_LogicalDisk WHERE DeviceID='" + letter + ":'");
            using ManagementObjectCollection results = search.Get();
            foreach (ManagementObject queryObj in results)
            {
                foreach (ManagementObject partition in queryObj.GetRelated("Win32_DiskPartition"))
                {
                    foreach (ManagementBaseObject driveObj in partition.GetRelated("Win32_DiskDrive"))
                    {
                        string pnp = (string)driveObj["PNPDeviceID"];
                        string[] pnps = pnp.Split('&');
                        // Assumes at least four '&'-separated parts. For "A&B&C&D\E", pnps[3] is
                        // "D\E" and the serial is "E". With no backslash, IndexOf gives -1, so
                        // nothing is removed.
                        string serial = pnps[3].Remove(0, pnps[3].IndexOf('\\') + 1);
                        // Returns on the first related disk drive found, so any further partitions
                        // or drives are ignored.
                        return new DeviceInformation { Vendor = pnps[1], Serial = serial, Name = pnps[2]};
                    }
                }
            }
            return null;
        }

        public static char GetDeviceDriveLetter(string serial, string vendor)
        {
            using ManagementObjectSearcher search = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive WHERE InterfaceType='USB'");
            using ManagementObjectCollection results = search.Get();
            foreach (ManagementObject queryObj in results)
            {
                string pnp = (string)queryObj["PNPDeviceID"];
                string[] pnps = pnp.Split('&');
                string driveSerial = pnps[3].Remove(0, pnps[3].IndexOf('\\') + 1);
                // Both serial and vendor must match. The vendor is compared against the raw second
                // token, including any prefix it carries.
                if (driveSerial.CompareTo(serial) == 0 && pnps[1].CompareTo(vendor)==0)
                {
                    foreach (ManagementObject partition in queryObj.GetRelated("Win32_DiskPartition"))
                    {
                        foreach (ManagementObject mgntObjLog in partition.GetRelated("Win32_LogicalDisk"))
                        {
                            // DeviceID "E:" yields 'E'.
                            return ((string)mgntObjLog["DeviceID"])[0];
                        }
                    }
                }
            }
            // A space means no matching drive had a lettered volume.
            return ' ';
        }

        public static IList<DeviceInformation> GetConnectedDevices()
        {
            List<DeviceInformation> devices = new List<DeviceInformation>();
            using ManagementObjectSearcher search = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive WHERE InterfaceType='USB'");
            using ManagementObjectCollection results = search.Get();
            foreach (ManagementObject queryObj in results)
            {
                string pnp = (string)queryObj["PNPDeviceID"];
                string[] pnps = pnp.Split('&');
                string serial = pnps[3].Remove(0, pnps[3].IndexOf('\\') + 1);
                devices.Add(new DeviceInformation { Vendor = pnps[1], Serial = serial, Name = pnps[2] });
            }
            return devices;
        }
    }

    public class DeviceInformation
    {
        public string Serial { get; set; }
        public string Vendor { get; set; }
        public string Name { get; set; }

        public override string ToString()
        {
            // Returns the raw third PNPDeviceID token, unchanged.
            return Name;
        }
    }
}

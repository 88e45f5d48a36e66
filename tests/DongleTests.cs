using System;
using System.IO;
using System.Linq;
using Seltaro.Dongle;
using Xunit;

namespace Tests
{
    public class DongleTests
    {
        internal static void UseDisks(params string[] disks)
        {
            // Each call writes a fresh table and points the process-wide WMI_DISKS at it,
            // replacing any earlier table.
            string table = Path.GetTempFileName();
            File.WriteAllLines(table, disks);
            Environment.SetEnvironmentVariable("WMI_DISKS", table);
        }

        [Fact]
        public void ListsOnlyTheUsbDisks()
        {
            UseDisks(@"USBSTOR\DISK&VEN_KINGSTON&PROD_DT101&REV_1.00\0019E06B9C85F9A0&0 USB E",
                @"IDE\DISKST500&VEN_SEAGATE&PROD_ST500&REV_1\5VE1&0 IDE C");
            var device = Assert.Single(Dongle.GetConnectedDevices());
            Assert.Equal(new[] { "VEN_KINGSTON", "PROD_DT101", "0019E06B9C85F9A0" }, new[] { device.Vendor, device.Name, device.Serial });
        }

        [Fact]
        public void LooksUpTheSerialOfALetterAndTheLetterOfASerial()
        {
            UseDisks(@"USBSTOR\DISK&VEN_KINGSTON&PROD_DT101&REV_1.00\0019E06B9C85F9A0&0 USB EF");
            // A lowercase letter with a root path still finds drive F of the disk.
            Assert.Equal("0019E06B9C85F9A0", Dongle.GetDriveSerial(@"f:\"));
            Assert.Equal("", Dongle.GetDriveSerial("G"));
            Assert.Equal('E', Dongle.GetDeviceDriveLetter("0019E06B9C85F9A0", "VEN_KINGSTON"));
            Assert.Equal(' ', Dongle.GetDeviceDriveLetter("0019E06B9C85F9A0", "VEN_OTHER"));
        }
    }
}

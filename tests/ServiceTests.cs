using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Seltaro.Ancillary;
using Seltaro.Drivers;
using Seltaro.drivers.Win32;
using Service;
using Xunit;

namespace Tests
{
    public class ServiceTests
    {
        /// <summary>
        /// Binaries sit in amd64 or x86 by the OS bitness, not the process's.
        /// </summary>
        private static readonly string Drivers = AppDomain.CurrentDomain.BaseDirectory + "/OTFE/" + (PlatformUtils.Is64Bit() ? "amd64/" : "x86/");

        private static string Start()
        {
            string log = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            // A fresh log file per start, so Single sees only this start's entry.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + log);
            var service = new DriverService();
            // OnStart is protected; reflection runs it without a service host.
            typeof(DriverService).GetMethod("OnStart", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service, new object[] { new string[0] });
            string installed = string.Join(",", new[] { "freeotfe", "freeotfecypheraes_ltc", "freeotfehashsha" }.Where(ServiceInstaller.ServiceIsInstalled));
            // Disposing each driver removes its service so the next test starts clean.
            foreach (string driver in new[] { "_otfeDriver", "_aesDriver", "_hashDriver" })
                ((IDisposable)typeof(DriverService).GetField(driver, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(service)).Dispose();
            return new EventLog("Application").Entries.Cast<EventLogEntry>().Single().Message + " / " + installed;
        }

        [Fact]
        public void StartLoadsTheThreeDrivers()
        {
            Assert.Equal("Service successfully started / freeotfe,freeotfecypheraes_ltc,freeotfehashsha", Start());
        }

        [Fact]
        public void StartStopsAtTheFirstDriverThatCannotLoad()
        {
            // With the AES binary gone, only freeotfe stays installed and the hash driver is never
            // tried.
            File.Move(Drivers + "freeotfecypheraes_ltc.sys", Drivers + "aes.moved");
            try
            {
                Assert.Equal("Could not load driver aes driver / freeotfe", Start());
            }
            finally
            {
                File.Move(Drivers + "aes.moved", Drivers + "freeotfecypheraes_ltc.sys");
            }
        }

        [Fact]
        public void DisposeStopsAndRemovesTheLoadedDriver()
        {
            var driver = new FreeOTFEDriver(Drivers + "freeotfe.sys");
            Assert.True(driver.Load() && driver.Open());
            Assert.True(ServiceInstaller.ServiceIsInstalled("freeotfe"));
            driver.Dispose();
            Assert.False(ServiceInstaller.ServiceIsInstalled("freeotfe"));
            Assert.True(driver.Load());
            // A second driver for the same file cannot load while the first one's service exists.
            Assert.False(new FreeOTFEDriver(Drivers + "freeotfe.sys").Load());
            Assert.True(ServiceInstaller.ServiceIsInstalled("freeotfe"));
            driver.Dispose();
        }
    }
}

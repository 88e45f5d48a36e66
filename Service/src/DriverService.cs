/*
 * Runs as a Windows service that, on start, loads and opens three kernel driver files: the main
 * OTFE driver, an AES cipher driver and a SHA-1 hash driver. The constructor builds their paths
 * under an OTFE folder beside the executable, choosing the x86 or amd64 subfolder from
 * PlatformUtils.Is64Bit. OnStart tries the drivers in that fixed order and stops at the first one
 * that fails. It writes an error entry naming that driver to the event log, and writes a success
 * entry only when all three are ready.
 */
using System;
using System.Diagnostics;
using System.ServiceProcess;
using Seltaro.Drivers;
using Seltaro.Drivers.crypto;
using Seltaro.Drivers.hash;
using Seltaro.Ancillary;

namespace Service
{
    public class DriverService : ServiceBase
    {
        private string _driverLocation;
        private string _otfeDirectory;

        private FreeOTFEDriver _otfeDriver;
        private AESCryptoDriver _aesDriver;
        private SHA1Driver _hashDriver;

        private System.ComponentModel.IContainer components;
        
        public DriverService()
        {
            InitializeComponent();
            this._otfeDirectory = AppDomain.CurrentDomain.BaseDirectory + "\\OTFE\\";
            var platformstr = "x86";
            if (PlatformUtils.Is64Bit())
            {
                platformstr = "amd64";
            }
            // For example, on a 64-bit system the .sys files are expected in the application base
            // directory plus OTFE\amd64\.
            this._driverLocation = this._otfeDirectory + platformstr + "\\";
            
            this._otfeDriver = new FreeOTFEDriver(this._driverLocation + "freeotfe.sys");
            this._aesDriver = new AESCryptoDriver(this._driverLocation + "freeotfecypheraes_ltc.sys");
            this._hashDriver = new SHA1Driver(this._driverLocation + "freeotfehashsha.sys");
        }

        protected override void OnStart(string[] args)
        {
            // Short-circuiting means Open runs only after Load succeeds, and the handle is checked
            // only after Open returns true. Returning here means the AES and SHA-1 drivers are
            // never attempted.
            if (!this._otfeDriver.Load() || !this._otfeDriver.Open() || this._otfeDriver.FileHandle.IsClosed) 
            {
                this.CannotLoadDriver("otfe driver");
                return;
            }
            if (!this._aesDriver.Load() || !this._aesDriver.Open() || this._aesDriver.FileHandle.IsClosed) {
                this.CannotLoadDriver("aes driver");
                return;
            }
            if (!this._hashDriver.Load() || !this._hashDriver.Open() || this._hashDriver.FileHandle.IsClosed) {
                this.CannotLoadDriver("sha1 driver");
                return;
            }
            // Reached only when all three drivers loaded, opened and returned an open handle.
            EventLog.WriteEntry("SeltaroHelper", "Service successfully started", EventLogEntryType.Information);
        }

        protected override void OnStop()
        {
        }

        private void CannotLoadDriver(string driverName)
        {
            EventLog.WriteEntry("SeltaroHelper", "Could not load driver " + driverName, EventLogEntryType.Error);
        }

        protected override void Dispose(bool disposing)
        {
            // The component container is disposed only on an explicit Dispose call, not when
            // disposing is false.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ServiceName = "Service1";
        }
    }
}

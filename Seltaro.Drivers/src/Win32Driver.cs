using System;
using Microsoft.Win32.SafeHandles;
using System.Runtime.InteropServices;
using Seltaro.drivers.Win32;

namespace Seltaro.Drivers {
	public class Win32Driver : IDisposable {
		private readonly string _driverName;
		private readonly string _execPath;
		private bool _driverLoaded;
		protected SafeFileHandle _fileHandle;

		public Win32Driver (string driver, string driverExecPath) {
			this._driverName = driver;
			this._execPath = driverExecPath;
			this._driverLoaded = false;
		}

		public SafeFileHandle FileHandle {
			get { return this._fileHandle; }
		}

		public void Dispose () {
			this.UnloadDeviceDriver ();
			if (this._fileHandle != null) {
				this._fileHandle.Dispose ();
			}
			GC.SuppressFinalize (this);
		}

		~Win32Driver () {
			this.Dispose ();
		}

		public bool Load () {
			return this.LoadDeviceDriver ();
		}

		public bool Open () {
			return this.OpenDevice ();
		}

		/// <summary>
		/// Activates device driver.
		/// </summary>
		/// <returns>True if succesed.</returns>
		internal bool LoadDeviceDriver () {
			// Recorded so UnloadDeviceDriver stops and removes only a driver this object started;
			// a failed start leaves it false.
			this._driverLoaded = StartDriver (this._driverName, this._execPath);
			return this._driverLoaded;
		}

		/// <summary>
		/// Opens a handle to driver.
		/// </summary>
		/// <returns>True if succesed.</returns>
		internal bool OpenDevice () {
			// An open handle is reused; a null, closed or invalid one is reopened.
			if (this._fileHandle == null || this._fileHandle.IsClosed || this._fileHandle.IsInvalid) {
				this._fileHandle = Methods.CreateFile (
						@"\\.\" + this._driverName,
						EFileAccess.GenericAll,
						EFileShare.Read | EFileShare.Write,
						IntPtr.Zero,
						ECreationDisposition.OpenExisting,
						0,
						IntPtr.Zero
				);
			}

			if (this._fileHandle.IsInvalid) {
				// An invalid handle throws with the last Win32 error instead of returning false.
				Marshal.ThrowExceptionForHR (Marshal.GetHRForLastWin32Error ());
			}
			return !this._fileHandle.IsInvalid && !this._fileHandle.IsClosed;
		}

		/// <summary>
		/// Unload driver if open.
		/// </summary>
		/// <returns>True if success.</returns>
		internal bool UnloadDeviceDriver () {
			// Close driver handle
			if (this._fileHandle != null && !this._fileHandle.IsClosed) {
				this._fileHandle.Close ();
				this._fileHandle.Dispose ();
			}

			// Unload driver only if we are the ones to have loaded it.
			if (this._driverLoaded) {
				// The service is stopped before it is uninstalled.
				StopDriver (this._driverName);
				RemoveDriver (this._driverName);
				this._driverLoaded = false;
			}
			if (this._fileHandle != null)
				this._fileHandle.SetHandleAsInvalid ();

			return true;
		}

		private static Boolean StartDriver (string driverName, string exePath) {
			Boolean installed = ServiceInstaller.ServiceIsInstalled (driverName);
			try {
				// An installed service is only started, so exePath is used only when the service
				// is first installed.
				if (installed)
					ServiceInstaller.StartService (driverName);
				else
					ServiceInstaller.InstallAndStart (driverName, driverName, exePath);
			} catch (Exception) {
				// On failure, remove a driver service that this call installed
				if (!installed && ServiceInstaller.ServiceIsInstalled (driverName))
					RemoveDriver (driverName);
				// Any exception from install or start is reported as false, not rethrown.
				return false;
			}
			return true;
		}

		private static void StopDriver (string driverName) {
			ServiceInstaller.StopService (driverName);
		}

		private static void RemoveDriver (string driverName) {
			ServiceInstaller.Uninstall (driverName);
		}

		private static void RestartDriver (string driverName) {

		}
	}
}

using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Seltaro.drivers.Win32 {
	public static class ServiceInstaller {
		/// <summary>
		/// Full access is asked for even to look a service up, so a caller lacking it gets an error
		/// from every method.
		/// </summary>
		private const uint ScManagerAllAccess = 0xF003F;
		private const uint ServiceAllAccess = 0xF01FF;
		private const uint ServiceKernelDriver = 1;
		private const uint ServiceDemandStart = 3;
		private const uint ServiceErrorNormal = 1;
		private const uint ServiceControlStop = 1;

		[DllImport ("advapi32.dll", SetLastError = true)]
		private static extern IntPtr OpenSCManager (string machineName, string databaseName, uint desiredAccess);

		[DllImport ("advapi32.dll", SetLastError = true)]
		private static extern IntPtr OpenService (IntPtr scManager, string serviceName, uint desiredAccess);

		[DllImport ("advapi32.dll", SetLastError = true)]
		private static extern IntPtr CreateService (IntPtr scManager, string serviceName, string displayName, uint desiredAccess, uint serviceType, uint startType, uint errorControl, string binaryPathName, string loadOrderGroup, IntPtr tagId, string dependencies, string serviceStartName, string password);

		[DllImport ("advapi32.dll", SetLastError = true)]
		private static extern bool StartService (IntPtr service, uint argCount, string[] args);

		[DllImport ("advapi32.dll", SetLastError = true)]
		private static extern bool ControlService (IntPtr service, uint control, byte[] serviceStatus);

		[DllImport ("advapi32.dll", SetLastError = true)]
		private static extern bool DeleteService (IntPtr service);

		[DllImport ("advapi32.dll")]
		private static extern bool CloseServiceHandle (IntPtr handle);

		public static bool ServiceIsInstalled (string serviceName) {
			// Any failure to open counts as not installed, including denied access.
			return Call (serviceName, service => true) == 0;
		}

		public static void InstallAndStart (string serviceName, string displayName, string fileName) {
			IntPtr manager = OpenSCManager (null, null, ScManagerAllAccess);
			IntPtr service = CreateService (manager, serviceName, displayName, ServiceAllAccess, ServiceKernelDriver,
					ServiceDemandStart, ServiceErrorNormal, fileName, null, IntPtr.Zero, null, null, null);
			// Taken before the handles close, so the CreateService failure is the one thrown.
			int error = Marshal.GetLastWin32Error ();
			// Closed even when zero; starting reopens the service by name.
			CloseServiceHandle (service);
			CloseServiceHandle (manager);
			if (service == IntPtr.Zero)
				throw new Win32Exception (error);
			// An existing service makes CreateService fail, so this throws before any start.
			StartService (serviceName);
		}

		public static void StartService (string serviceName) {
			Throw (Call (serviceName, service => StartService (service, 0, null)));
		}

		public static void StopService (string serviceName) {
			// SERVICE_STATUS is seven DWORDs.
			Throw (Call (serviceName, service => ControlService (service, ServiceControlStop, new byte[28])));
		}

		public static void Uninstall (string serviceName) {
			Throw (Call (serviceName, DeleteService));
		}

		// Runs the action on the opened service; returns the Win32 error, 0 on success.
		private static int Call (string serviceName, Func<IntPtr, bool> action) {
			IntPtr manager = OpenSCManager (null, null, ScManagerAllAccess);
			IntPtr service = OpenService (manager, serviceName, ServiceAllAccess);
			// A zero handle skips the action through &&, so the error then comes from
			// OpenSCManager or OpenService.
			int error = service != IntPtr.Zero && action (service) ? 0 : Marshal.GetLastWin32Error ();
			CloseServiceHandle (service);
			CloseServiceHandle (manager);
			return error;
		}

		private static void Throw (int error) {
			if (error != 0)
				throw new Win32Exception (error);
		}
	}
}

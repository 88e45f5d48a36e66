using System;
using Microsoft.Win32.SafeHandles;
using System.Runtime.InteropServices;

namespace Seltaro.drivers.Win32 {
	public static class Methods {
		/// <summary>
		/// SetLastError lets callers read the failure cause; a failed open gives an invalid handle,
		/// not null.
		/// </summary>
		[DllImport ("kernel32.dll", SetLastError = true)]
		public static extern SafeFileHandle CreateFile (string fileName, EFileAccess desiredAccess, EFileShare shareMode, IntPtr securityAttributes, ECreationDisposition creationDisposition, uint flagsAndAttributes, IntPtr templateFile);
	}

	public enum EFileAccess : uint {
		GenericAll = 0x10000000
	}

	[Flags]
	public enum EFileShare : uint {
		Read = 1,
		Write = 2
	}

	public enum ECreationDisposition : uint {
		OpenExisting = 3
	}
}

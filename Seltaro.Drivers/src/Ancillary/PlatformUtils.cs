using System;

namespace Seltaro.Ancillary {
	public static class PlatformUtils {
		/// <summary>
		/// True on a 64-bit OS even when this process runs as 32-bit.
		/// </summary>
		public static bool Is64Bit () {
			return Environment.Is64BitOperatingSystem;
		}
	}
}

using System.IO;

namespace Seltaro.Drivers.hash {
	public class SHA1Driver : Win32Driver {
		/// <summary>
		/// The service name is the file name without extension: freeotfehashsha.sys gives
		/// freeotfehashsha.
		/// </summary>
		public SHA1Driver (string driverPath) : base (Path.GetFileNameWithoutExtension (driverPath), driverPath) {
		}
	}
}

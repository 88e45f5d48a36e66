using System.IO;

namespace Seltaro.Drivers {
	public class FreeOTFEDriver : Win32Driver {
		/// <summary>
		/// The service name is the file name without extension: freeotfe.sys gives freeotfe.
		/// </summary>
		public FreeOTFEDriver (string driverPath) : base (Path.GetFileNameWithoutExtension (driverPath), driverPath) {
		}
	}
}

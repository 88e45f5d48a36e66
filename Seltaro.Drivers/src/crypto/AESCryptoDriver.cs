using System.IO;

namespace Seltaro.Drivers.crypto {
	public class AESCryptoDriver : Win32Driver {
		/// <summary>
		/// The service name is the file name without extension: freeotfecypheraes_ltc.sys gives
		/// freeotfecypheraes_ltc.
		/// </summary>
		public AESCryptoDriver (string driverPath) : base (Path.GetFileNameWithoutExtension (driverPath), driverPath) {
		}
	}
}

/*
 * Maps integer error codes from the first-run setup to readable messages. Codes 1 to 8 have named
 * constants, while codes 100 to 106 are matched only as literal cases and cover driver connection,
 * mount, dismount, portable mode and privilege failures. Any value not listed returns "Invalid
 * Error Code".
 */
namespace Seltaro.Error
{
    public class FirstRunError
    {
        public const int InvalidVolumeLocation = 1;
        public const int InvalidDongleSerial = 2;
        public const int AlreadyHasDongleSerial = 3;
        public const int CouldNotMountVolume = 4;
        public const int CouldNotWriteVolumeFile = 5;
        public const int CouldNotCreateKey = 6;
        public const int CouldNotCreateVolumeFile = 7;
        /// <summary>
        /// Its message keeps a {0} placeholder where the drive goes, and it is returned unfilled,
        /// so a caller has to format it before showing it.
        /// </summary>
        public const int CouldNotFormatDrive = 8;

        /// <summary>
        /// Works as a plain lookup with no state. Zero, negative and unlisted codes fall through to
        /// the default message rather than throwing.
        /// </summary>
        public static string ErrorCodeToString(int errorcode)
        {
            switch (errorcode)
            {
                case InvalidVolumeLocation:
                    return "Volume location is not a valid path";
                case InvalidDongleSerial:
                    return "Dongle serial could not be reconised as a valid serial number";
                case AlreadyHasDongleSerial:
                    return "Already has a dongle bound";
                case CouldNotMountVolume:
                    return "Could not mount volume";
                case CouldNotWriteVolumeFile:
                    return "Volume file location could not be written to";
                case CouldNotCreateVolumeFile:
                    return "Could not create the volume file";
                case CouldNotCreateKey:
                    return "Could not create the volume key";
                case CouldNotFormatDrive:
                    return "Could not format the working area. To initialise the working area open My Computer, right click on drive {0} and click format";
                // These codes have no named constants here, so callers pass the raw numbers.
                case 100:
                    return "Invalid/unrecognised command line";
                case 101:
                    return "Unable to connect to FreeOTFE driver; check driver is installed or portable mode is started";
                case 102:
                    return "Unable to mount volume";
                case 103:
                    return "Unable to dismount volume ";
                case 104:
                    return "Unable to start portable mode";
                case 105:
                    return "Unable to stop portable mode";
                case 106:
                    return "The requested operation requires administrative privileges";
                default:
                    return "Invalid Error Code";
            }
        }
    }
}

namespace Seltaro.Support
{
    /// <summary>
    /// endianness for byte arrays
    /// </summary>
    public enum Endianness
    {
        /// <summary>
        /// little endian
        /// </summary>
        LittleEndian,

        /// <summary>
        /// big endian
        /// </summary>
        BigEndian
    }
}

using System.IO;

namespace SPATHAMouseFirmwareUpdate
{
    /// <summary>
    /// The firmware images and the file the ISP update reads the full image from.
    /// </summary>
    public static class Define
    {
        /// <summary>
        /// The firmware sent as 23 blocks of 2048 bytes; its last two bytes hold the checksum and
        /// 0xC5.
        /// </summary>
        public static byte[] FWFILE = new byte[23 * 2048];

        /// <summary>
        /// The full flash image: the boot image from 0 to 18431, then FWFILE.
        /// </summary>
        public static byte[] FWFILE_Full = new byte[65536];

        /// <summary>
        /// The file ISPLibrary.StartUpdateSonix writes FWFILE_Full to, deleted after an ISP update.
        /// </summary>
        public static string full = Path.Combine(Path.GetTempPath(), "FirmwareFull.bin");
    }
}

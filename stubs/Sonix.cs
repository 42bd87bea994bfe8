// Stand-in for the chip maker's ISP library, which is not to be had. It talks to no USB device:
// each mouse in ISP mode is a record in Devices, which stays empty until a caller adds one.
using System;
using System.Collections.Generic;
using System.Linq;

namespace SPATHAMouseFirmwareUpdate
{
    /// <summary>
    /// Stand-in for the chip maker's ISP library: mice in ISP mode and their flash.
    /// </summary>
    public static class Sonix
    {
        /// <summary>
        /// A mouse in ISP mode.
        /// </summary>
        public class Device
        {
            public int VID;
            public int PID;
            public byte[] Flash;
        }

        public static readonly List<Device> Devices = new List<Device>();

        /// <summary>
        /// How many listed mice have that vendor and product id.
        /// </summary>
        public static int SnxISP_GetDevNum(int VID, int PID)
        {
            return Devices.Count(d => d.VID == VID && d.PID == PID);
        }

        /// <summary>
        /// Copies Length bytes of Data to Address in the first such mouse's flash; false when there
        /// is none or the bytes do not fit.
        /// </summary>
        public static bool SnxISP_WriteFlash(int VID, int PID, int Address, byte[] Data, int Length)
        {
            Device device = Devices.FirstOrDefault(d => d.VID == VID && d.PID == PID);
            if (device == null || Address + Length > device.Flash.Length)
            {
                return false;
            }
            Array.Copy(Data, 0, device.Flash, Address, Length);
            return true;
        }
    }
}

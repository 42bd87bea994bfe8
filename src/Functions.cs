using System;
using System.Linq;
using System.Threading;
using HidSharp;

namespace SPATHAMouseFirmwareUpdate
{
    /// <summary>
    /// Feature reports to and from the mouse's HID interfaces.
    /// </summary>
    public static class Functions
    {
        /// <summary>
        /// Sends data as one feature report (byte 0 is the report id), padded with zeros to the
        /// interface's feature report length. False when no interface has that path or the send
        /// fails.
        /// </summary>
        public static bool SetFeature(byte[] data, string path)
        {
            HidDevice device = Find(path);
            if (device == null)
            {
                return false;
            }
            try
            {
                byte[] report = new byte[Math.Max(data.Length, device.GetMaxFeatureReportLength())];
                Array.Copy(data, report, data.Length);
                using (HidStream stream = device.Open())
                {
                    stream.SetFeature(report);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Reads feature report reportId and returns length bytes of the reply after its report id;
        /// length zero bytes when no interface has that path or the read fails.
        /// </summary>
        public static byte[] GetFeature(byte reportId, string path, int length)
        {
            byte[] reply = new byte[length];
            HidDevice device = Find(path);
            if (device == null)
            {
                return reply;
            }
            try
            {
                byte[] report = new byte[device.GetMaxFeatureReportLength()];
                report[0] = reportId;
                using (HidStream stream = device.Open())
                {
                    stream.GetFeature(report);
                }
                Array.Copy(report, 1, reply, 0, Math.Min(length, report.Length - 1));
            }
            catch (Exception)
            {
            }
            return reply;
        }

        /// <summary>
        /// Sends data as feature report reportId, then waits delay milliseconds.
        /// </summary>
        public static bool HIDSetFeature(byte[] data, string path, int reportId, int delay)
        {
            data[0] = Convert.ToByte(reportId);
            bool sent = SetFeature(data, path);
            DelayTime(delay);
            return sent;
        }

        /// <summary>
        /// Waits ms milliseconds.
        /// </summary>
        public static void DelayTime(int ms)
        {
            Thread.Sleep(ms);
        }

        private static HidDevice Find(string path)
        {
            return DeviceList.Local.GetHidDevices().FirstOrDefault(d => d.DevicePath == path);
        }
    }
}

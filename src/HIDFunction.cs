using System;
using System.Collections;
using System.Linq;
using HidSharp;

namespace SPATHAMouseFirmwareUpdate
{
    /// <summary>
    /// Finds the mice in HID mode.
    /// </summary>
    public static class HIDFunction
    {
        /// <summary>
        /// One row per mouse of vendor 0x12CF, the mouse in ISP mode (product 0x36) left out:
        /// [0] path of the interface whose feature reports carry no id, [1] vendor id, [2] product
        /// id, [3] product name, [4] serial number, [5] release number (bcdDevice), [6] path of the
        /// interface that declares feature report 12.
        /// </summary>
        public static ArrayList[] ListForHidDevice()
        {
            ArrayList[] list = new ArrayList[7];
            for (int i = 0; i < list.Length; i++)
            {
                list[i] = new ArrayList();
            }

            var mice = DeviceList.Local.GetHidDevices(0x12CF).Where(d => d.ProductID != 0x36)
                .GroupBy(d => d.ProductID + "/" + SerialNumber(d));
            foreach (var mouse in mice)
            {
                HidDevice plain = mouse.FirstOrDefault(d => HasFeatureReport(d, 0));
                HidDevice config = mouse.FirstOrDefault(d => HasFeatureReport(d, 12));
                if (plain == null || config == null)
                {
                    continue;
                }
                list[0].Add(plain.DevicePath);
                list[1].Add(plain.VendorID);
                list[2].Add(plain.ProductID);
                list[3].Add(ProductName(plain));
                list[4].Add(SerialNumber(plain));
                list[5].Add(plain.ReleaseNumberBcd);
                list[6].Add(config.DevicePath);
            }
            return list;
        }

        private static bool HasFeatureReport(HidDevice device, byte reportId)
        {
            try
            {
                return device.GetReportDescriptor().FeatureReports.Any(r => r.ReportID == reportId);
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static string SerialNumber(HidDevice device)
        {
            try
            {
                return device.GetSerialNumber();
            }
            catch (Exception)
            {
                return "";
            }
        }

        private static string ProductName(HidDevice device)
        {
            try
            {
                return device.GetProductName();
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}

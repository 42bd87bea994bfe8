using System;
using System.IO;
using System.Threading;

namespace SPATHAMouseFirmwareUpdate
{
    /// <summary>
    /// Writes the full image to a mouse in ISP mode and reports the progress.
    /// </summary>
    public static class ISPLibrary
    {
        public delegate void PercentageCallBack(int Percentage);

        /// <summary>
        /// The update's thread; after a failure, a new unstarted one.
        /// </summary>
        public static Thread SonixUpdate;

        private static PercentageCallBack percentageCallBack;
        private static SynchronizationContext context;
        private static string imagePath;

        /// <summary>
        /// Keeps the callback and the caller's SynchronizationContext, on which every report
        /// arrives.
        /// </summary>
        public static void SetPercentageCallBack(PercentageCallBack callBack)
        {
            percentageCallBack = callBack;
            context = SynchronizationContext.Current;
        }

        /// <summary>
        /// Writes Define.FWFILE_Full to path and makes SonixUpdate a new thread that writes it to
        /// the mouse.
        /// </summary>
        public static void StartUpdateSonix(string path)
        {
            File.WriteAllBytes(path, Define.FWFILE_Full);
            imagePath = path;
            SonixUpdate = NewUpdate();
        }

        private static Thread NewUpdate()
        {
            Thread update = new Thread(Update);
            update.IsBackground = true;
            return update;
        }

        /// <summary>
        /// Writes the image block by block and reports (block + 1) × 100 / blocks after each;
        /// reports -1 when no mouse is in ISP mode or a write fails.
        /// </summary>
        private static void Update()
        {
            if (Sonix.SnxISP_GetDevNum(0x12CF, 0x36) == 0)
            {
                Functions.DelayTime(1000);
                Fail();
                return;
            }
            byte[] image = File.ReadAllBytes(imagePath);
            int blocks = (image.Length + 2047) / 2048;
            for (int block = 0; block < blocks; block++)
            {
                int length = Math.Min(2048, image.Length - (block * 2048));
                byte[] data = new byte[length];
                Array.Copy(image, block * 2048, data, 0, length);
                if (!Sonix.SnxISP_WriteFlash(0x12CF, 0x36, block * 2048, data, length))
                {
                    Fail();
                    return;
                }
                Report((block + 1) * 100 / blocks);
            }
        }

        private static void Fail()
        {
            SonixUpdate = NewUpdate();
            Report(-1);
        }

        private static void Report(int percentage)
        {
            if (context != null)
            {
                context.Send(state => percentageCallBack(percentage), null);
            }
            else
            {
                percentageCallBack(percentage);
            }
        }
    }
}

/*
 * Runs the ISP update thread against mice added to Sonix.Devices, then checks the written file,
 * the flash contents and the reported percentages, including the -1 report and renewed thread
 * after a failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Xunit;

namespace SPATHAMouseFirmwareUpdate.Tests
{
    public class ISPLibraryTests : IDisposable
    {
        private readonly List<int> reports = new List<int>();
        private readonly string path = Path.GetTempFileName();

        public ISPLibraryTests()
        {
            // Devices is static, so clearing it keeps out mice added by another test; the i * 7
            // pattern wraps past 255, so a block written to the wrong address shows up.
            Sonix.Devices.Clear();
            for (int i = 0; i < Define.FWFILE_Full.Length; i++)
            {
                Define.FWFILE_Full[i] = (byte)(i * 7);
            }
            ISPLibrary.SetPercentageCallBack(percentage => reports.Add(percentage));
            ISPLibrary.StartUpdateSonix(path);
        }

        public void Dispose()
        {
            File.Delete(path);
        }

        private Sonix.Device AddMouse(int flashLength)
        {
            Sonix.Device mouse = new Sonix.Device { VID = 0x12CF, PID = 0x36, Flash = new byte[flashLength] };
            Sonix.Devices.Add(mouse);
            return mouse;
        }

        private void Run()
        {
            // Taken before Start because a failure replaces SonixUpdate; Join means every report
            // has arrived before the asserts.
            Thread update = ISPLibrary.SonixUpdate;
            update.Start();
            update.Join();
        }

        [Fact]
        public void TheFullImageReachesTheMouse()
        {
            Sonix.Device mouse = AddMouse(65536);
            Run();

            Assert.Equal(Define.FWFILE_Full, File.ReadAllBytes(path));
            Assert.Equal(Define.FWFILE_Full, mouse.Flash);
            // 65536 bytes make 32 blocks of 2048, reported as (block + 1) * 100 / 32, that is 3,
            // 6, 9 and so on up to 100, each above the last.
            Assert.Equal(32, reports.Count);
            Assert.True(reports[0] > 0);
            for (int i = 1; i < reports.Count; i++)
            {
                Assert.True(reports[i] > reports[i - 1]);
            }
            Assert.Equal(100, reports[reports.Count - 1]);
        }

        [Fact]
        public void NoMouseOrAFailedWriteReportsMinusOneAndRenewsTheThread()
        {
            Thread first = ISPLibrary.SonixUpdate;
            Run();
            Assert.Equal(new[] { -1 }, reports);
            Assert.NotSame(first, ISPLibrary.SonixUpdate);
            Assert.True(ISPLibrary.SonixUpdate.ThreadState.HasFlag(ThreadState.Unstarted));

            // The first block, 2048 bytes at address 0, does not fit in 1024 bytes of flash, so
            // the write fails and -1 is reported again.
            AddMouse(1024);
            Run();
            Assert.Equal(new[] { -1, -1 }, reports);
            Assert.True(ISPLibrary.SonixUpdate.ThreadState.HasFlag(ThreadState.Unstarted));
        }
    }
}

/*
 * Updates a device's firmware through HID feature reports, or through ISPLibrary's update when the
 * device is already in ISP mode or its firmware version is too old. The constructor builds the
 * firmware images from Firmware.bin and an embedded boot resource, and picks the device paths.
 * Window_Loaded then handshakes, reads the version, and either starts ISP or waits for ok. start()
 * runs a background EEPROM pass that fills the bar to 50%. After that, UpdateFirmwareTimer sends
 * one 2048-byte block per tick while GetCommandStatus checks each reply; the two share the
 * CheckCMDOK flag and the FwUpdateStatus[0] counter. The process exits with code 0, 1, 2 or 3,
 * depending on the outcome.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using System.ComponentModel;
using static MainPage;
using System.Windows.Threading;

namespace SPATHAMouseFirmwareUpdate
{
    /// <summary>
    /// MainWindow.xaml 的互動邏輯
    /// </summary>
    public partial class MainWindow : Window
    {

        #region 視窗相關變數宣告

        /// <summary>
        /// Highest version byte (FWVersion[3]) that still forces ISP mode when isBoot is 0x4201: a
        /// value of 78 goes to ISP, while 79 takes the block update.
        /// </summary>
        private const int oldver = 78;
        private System.Windows.Point WindowMouseXY = new System.Windows.Point(0, 0);
        /// <summary>
        /// Sends the next firmware block on each tick. SetWinFormControl sets the first interval to
        /// 1 s, and each successful send drops it to 500 ms.
        /// </summary>
        private DispatcherTimer UpdateFirmwareTimer = new DispatcherTimer();
        /// <summary>
        /// Polls the device every 500 ms for the reply to the block just sent.
        /// </summary>
        private DispatcherTimer GetCommandStatus = new DispatcherTimer();

        private byte[] databuffer = new byte[6];
        /// <summary>
        /// Element 0 holds the index of the next block to send, then counts on past FWBlock through
        /// two finishing ticks up to FWBlock + 2.
        /// </summary>
        private int[] FwUpdateStatus = new int[2];

        /// <summary>
        /// Counts failed block sends over the whole update. It is never reset, so ten failures in
        /// total abort the update.
        /// </summary>
        private int SendFailures=0;
        /// <summary>
        /// Path taken from list[6]. Every feature report goes here except the command that ends the
        /// update.
        /// </summary>
        private string DevicePath;
        /// <summary>
        /// Path taken from list[0], used only for the command sent after the last block.
        /// </summary>
        private string DevicePath2;
        /// <summary>
        /// True when the next block may be sent. UpdateFirmwareTimer_Tick clears it after a send,
        /// and GetCommandStatus_Tick sets it again.
        /// </summary>
        private bool CheckCMDOK = true;

        /// <summary>
        /// 顯示目前firmware版號
        /// </summary>
        private byte[] FWVersion;

        private int appver = 79;
        private bool silent = false;
        private BackgroundWorker Load = new BackgroundWorker();
        private SolidColorBrush Color1 = new SolidColorBrush(Color.FromRgb(198, 198, 198));
        private SolidColorBrush Color2 = new SolidColorBrush(Color.FromRgb(210, 210, 210));
        private SolidColorBrush Color3 = new SolidColorBrush(Color.FromRgb(141, 141, 141));
        /// <summary>
        /// Boot mode value read from list[5]. It keeps 0x4201 when the device is found only in ISP
        /// mode.
        /// </summary>
        private int isBoot = 0x4201;
        /// <summary>
        /// Number of 2048-byte blocks the block update sends, indexed 0 to 22.
        /// </summary>
        private const byte FWBlock = 23;
        /// <summary>
        /// Two's-complement checksum over the last byte of each of the first 22 blocks, stored near
        /// the end of FWFILE.
        /// </summary>
        private byte u8checksum = 0;
        #endregion

        public MainWindow()
        {
            this.InitializeComponent();

            // Routes ISP progress to FirmwareUpdatePercentage, including negative values, which
            // restart the ISP update.
            ISPLibrary.SetPercentageCallBack(new ISPLibrary.PercentageCallBack(FirmwareUpdatePercentage));



            // Pads both images with 0xff so that any byte not copied from a file keeps that value.
            for (int i = 0; i < Define.FWFILE.Length; i++)
            {
                Define.FWFILE[i] = 0xff;
            }


            for (int i = 0; i < Define.FWFILE_Full.Length; i++)
            {
                Define.FWFILE_Full[i] = 0xff;
            }

            // The boot resource fills the start of the full image; the firmware is copied in at
            // offset 18432 below.
            for (int i = 0; i < Properties.Resources.boot.Length; i++)
            {
                Define.FWFILE_Full[i] = Properties.Resources.boot[i];
            }

            // Firmware.bin must sit next to the executable. Without it the process exits with code
            // 0 before any device access.
            if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "Firmware.bin"))
            {
                byte[] binbuffer = File.ReadAllBytes(AppDomain.CurrentDomain.BaseDirectory + "Firmware.bin");
                for (int i = 0; i < binbuffer.Length; i++)
                {
                    Define.FWFILE[i] = binbuffer[i];
                }
            }
            else
            {
                Environment.Exit(0);
                return;
            }

            // Adds the last byte of blocks 0 to 21 (offsets 2047, 4095, ..., 45055), wrapping
            // within a byte.
            for (int i = 0; i < FWBlock - 1; i++)
            {
                u8checksum += Define.FWFILE[((i + 1) * 2048) - 1];
            }

            // Negates the sum so that sum plus checksum wraps to 0; for example, a sum of 0x30
            // gives 0xD0. A zero sum is skipped because 256 would overflow Convert.ToByte.
            if (u8checksum != 0)
            {
                u8checksum = Convert.ToByte((255 - u8checksum) + 1);
            }
            Define.FWFILE[Define.FWFILE.Length - 2] = u8checksum; //checksum
            Define.FWFILE[Define.FWFILE.Length - 1] = 0xc5;//乾坤符

            // Copies FWFILE into the full image after the boot area, as many bytes as fit after
            // offset 18432.
            for (int i = 0; i < Define.FWFILE_Full.Length - 18432; i++)
            {
                Define.FWFILE_Full[i + 18432] = Define.FWFILE[i];
            }
            // Hands ISPLibrary the path in Define.full; FirmwareUpdatePercentage deletes that file
            // once the ISP update reaches 100%.
            ISPLibrary.StartUpdateSonix(Define.full);




            //檢查連觸控模式的HID裝置數量
            ArrayList[] list = HIDFunction.ListForHidDevice();

            //檢查ISP模式下的HID裝置數量
            if (Sonix.SnxISP_GetDevNum(0x12CF, 0x36) == 0)
            {
                // With no device in ISP mode and none in the HID list there is nothing to update,
                // so the process exits with code 3.
                if (list[0].Count == 0)
                {
                    Environment.Exit(3);
                    return;

                }

                // Takes the first listed device. When the device is in ISP mode these fields are
                // skipped and the paths stay null.
                isBoot = Convert.ToInt32(list[5][0]);

                DevicePath = list[6][0].ToString();

                DevicePath2 = list[0][0].ToString();
            }

            // Creates the settings subkeys under Software if they are missing, then reads
            // CheckFirmware, which holds the inverse of the checkbox. "TRUE" leaves the box
            // unchecked; any other value, or no value, checks it. A registry error ends the
            // constructor silently.
            try
            {
                Microsoft.Win32.RegistryKey CUKey = Microsoft.Win32.Registry.CurrentUser;
                CUKey = CUKey.OpenSubKey("Software", true);
                CUKey = CUKey.CreateSubKey("BRIVERIA");
                CUKey = Microsoft.Win32.Registry.CurrentUser;
                CUKey = CUKey.OpenSubKey("Software", true);
                CUKey = CUKey.OpenSubKey("BRIVERIA", true);
                CUKey = CUKey.CreateSubKey("ROG Armoury");
                CUKey = Microsoft.Win32.Registry.CurrentUser;
                CUKey = CUKey.OpenSubKey("Software", true);
                CUKey = CUKey.OpenSubKey("BRIVERIA", true);
                CUKey = CUKey.OpenSubKey("ROG Armoury", true);
                CUKey = Microsoft.Win32.Registry.CurrentUser;
                CUKey = CUKey.OpenSubKey("Software", true);
                CUKey = CUKey.OpenSubKey("BRIVERIA", true);
                CUKey = CUKey.OpenSubKey("ROG Armoury", true);
                if (CUKey.GetValue("CheckFirmware") != null)
                {

                    if (CUKey.GetValue("CheckFirmware").ToString() == "TRUE")
                    {

                        CheckFW.IsChecked = false;
                    }
                    else
                    {

                        CheckFW.IsChecked = true;
                    }
                }
                else
                {

                    CheckFW.IsChecked = true;
                }
            }
            catch (System.Exception)
            {
                return;
            }
        }

        /// <summary>
        /// Must run before either timer starts, because it attaches the Tick handlers.
        /// </summary>
        private void SetWinFormControl()
        {
            UpdateFirmwareTimer.Interval = new System.TimeSpan(0, 0, 0, 1, 0);
            UpdateFirmwareTimer.Tick += new System.EventHandler(this.UpdateFirmwareTimer_Tick);

            GetCommandStatus.Interval = new System.TimeSpan(0, 0, 0, 0, 500);
            GetCommandStatus.Tick += new System.EventHandler(this.GetCommandStatus_Tick);
        }


        /// <summary>
        /// Runs on the UI thread for the worker and shows 0 to 49% during the EEPROM pass.
        /// </summary>
        private void LoadProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            progress.Value = e.ProgressPercentage;
        }

        /// <summary>
        /// Runs on the worker thread, only when isBoot is not 0x4200 and the version byte is 0x0A
        /// to 0x21. It compares EEPROM addresses 0 to 2047 with the _277 resource, skipping
        /// 0x80–0x88, 0xE2–0xE6 and 0xF0–0xFF, and rewrites any byte that differs.
        /// </summary>
        private void LoadDataProgress(object sender, DoWorkEventArgs e)
        {

            if ((isBoot != 0x4200) && (FWVersion[3] < 0x22) && (FWVersion[3] > 0x9))
            {
                for (int i = 0; i < 2048; i++)
                {
                    // Reported before the skip checks so skipped addresses still move the bar; for
                    // example, i = 1024 gives 25.
                    Load.ReportProgress((int)(50.0 * (i / 2048.0)));
                    if (i >= 0xf0 && i <= 0xff)
                    {
                        continue;
                    }
                    else if (i >= (0x80) && i <= (0x88))
                    {
                        continue;
                    }
                    else if (i >= 0xE2 && i <= 0xE6)
                    {
                        continue;
                    }
                    // Selects the address low byte first: i = 0x1A3 sends 0xA3, then 0x01. The
                    // reply read next carries the stored byte at index 4.
                    Functions.SetFeature(new byte[] { 12, 0xdf, Convert.ToByte(i % 256), Convert.ToByte(i / 256), 00 }, DevicePath); // eeprom address

                    byte[] buffer = Functions.GetFeature(12, DevicePath, 9);
                    if (Properties.Resources._277[i] != buffer[4])
                    {
                        // Writes the expected byte, then selects and reads the same address again.
                        Functions.SetFeature(new byte[] { 12, 0xde, Convert.ToByte(i % 256), Convert.ToByte(i / 256), Properties.Resources._277[i] }, DevicePath); // eeprom data
                        Functions.SetFeature(new byte[] { 12, 0xdf, Convert.ToByte(i % 256), Convert.ToByte(i / 256), 00 }, DevicePath);
                        buffer = Functions.GetFeature(12, DevicePath, 9);
                    }
                }

            }
            // Reports success in every case, so LoadProgressComplete always starts the block send.
            e.Result = true;
        }

        /// <summary>
        /// Runs on the UI thread after the EEPROM pass. It sends three setup reports and starts the
        /// block timer, whose first tick comes after 1 s.
        /// </summary>
        private void LoadProgressComplete(object sender, RunWorkerCompletedEventArgs e)
        {
            Functions.HIDSetFeature(new byte[] { 0x0C, 0xde, 0x8c, 0x00, 0x01 }, DevicePath, 12, 0);

            Functions.HIDSetFeature(new byte[] { 0x0C, 0xde, 0x89, 0x00, 0x28 }, DevicePath, 12, 0);

            Functions.SetFeature(new byte[] { 12, 196, 5 }, DevicePath);

            UpdateFirmwareTimer.Start();
        }


        /// <summary>
        /// Does the same compare-and-rewrite as LoadDataProgress, but over addresses Block*2048 to
        /// Block*2048+2047 and without progress. It returns true in every case.
        /// </summary>
        private bool VerifyEEPROM(byte Block)
        {
            for (int i = Block * 2048; i < 2048 + (Block * 2048); i++)
            {
                if (i >= 0xf0 && i <= 0xff)
                {
                    continue;
                }
                else if (i >= (0x80) && i <= (0x88))
                {
                    continue;
                }
                else if (i >= 0xE2 && i <= 0xE6)
                {
                    continue;
                }
                Functions.SetFeature(new byte[] { 12, 0xdf, Convert.ToByte(i % 256), Convert.ToByte(i / 256), 00 }, DevicePath); // eeprom address
                byte[] buffer = Functions.GetFeature(12, DevicePath, 9);

                if (Properties.Resources._277[i] != buffer[4])
                {
                    Functions.SetFeature(new byte[] { 12, 0xde, Convert.ToByte(i % 256), Convert.ToByte(i / 256), Properties.Resources._277[i] }, DevicePath); // eeprom data
                    Functions.SetFeature(new byte[] { 12, 0xdf, Convert.ToByte(i % 256), Convert.ToByte(i / 256), 00 }, DevicePath);
                    buffer = Functions.GetFeature(12, DevicePath, 9);
                }
            }
            return true;
        }


        /// <summary>
        /// Sends blocks 0 and 1 with the block update's four-byte header but all-zero data, so each
        /// checksum stays 0. It waits 1 s after each send.
        /// </summary>
        private void WriteSROM()
        {

            byte[] buffer = new byte[2048 + 5];
            byte U8checksum = 0;


            buffer[0] = 10; // UserDefine ID
            buffer[1] = 16; // Remap ID
            buffer[2] = 00; // Block ID
            buffer[3] = 00; // checksum
            for (int i = 4; i < (2048 + 5); i++)
            {
                U8checksum += buffer[i];
            }
            if (U8checksum != 0)
            {
                U8checksum = Convert.ToByte((255 - U8checksum) + 1);
            }
            buffer[3] = U8checksum;
            Functions.SetFeature(buffer, DevicePath);
            Functions.DelayTime(1000);

            buffer = new byte[2048 + 5];
            U8checksum = 0;

            buffer[0] = 10; // UserDefine ID
            buffer[1] = 16; // Remap ID
            buffer[2] = 01; // Block ID
            buffer[3] = 00; // checksum
            for (int i = 4; i < (2048 + 5); i++)
            {
                U8checksum += buffer[i];
            }
            if (U8checksum != 0)
            {
                U8checksum = Convert.ToByte((255 - U8checksum) + 1);
            }
            buffer[3] = U8checksum;

            Functions.SetFeature(buffer, DevicePath);


            Functions.DelayTime(1000);
        }

        /// <summary>
        /// Receives ISPLibrary progress. A negative value resets the bar, shows Window1 and starts
        /// the ISP update again. Other values close the owned windows; 100 or more shows the
        /// finished state, deletes the Define.full file, and exits with code 1 in silent mode.
        /// </summary>
        private void FirmwareUpdatePercentage(int Percentage)
        {

            // Keeps the window disabled while ISP runs; only the 100% branch enables it again.
            IsEnabled = false;
            if (Percentage < 0)
            {

                progress.Value = 0;
                Window1 wd = new Window1();
                wd.Owner = this;
                wd.Left = this.Left;
                wd.Top = this.Top;
                wd.Show();
                ISPLibrary.SonixUpdate.Start();

                return;
            }

            progress.Value = Percentage;

            WindowCollection windows = this.OwnedWindows;
            for (int i = 0; i < windows.Count; i++)
            {
                windows[i].Close();
            }
            if (progress.Value >= 100)
            {
                IsEnabled = true;
                ResultText.Text = MainPage.Language.Text04;
                ok.Visibility = Visibility.Hidden;
                close.Visibility = Visibility.Hidden;
                Finish.Visibility = Visibility.Visible;
                Finish.IsEnabled = true;

                // A failed delete is ignored because the update has already finished.
                if (File.Exists(Define.full))
                {
                    try
                    {
                        File.Delete(Define.full);

                    }
                    catch (System.Exception)
                    {
                    }
                }

                if (silent)
                {
                    Environment.Exit(1);

                }
            }

        }

        private void GetCommandStatus_Tick(object sender, EventArgs e)
        {

            if (!CheckCMDOK)
            {
                // Before the last block, a reply whose first byte is not 0xb0 steps the counter
                // back, so the next tick resends the same block; either way sending resumes. Once
                // the counter equals FWBlock, the gate opens without reading the device.
                if (FwUpdateStatus[0] != FWBlock)
                {
                    byte[] buffer = Functions.GetFeature(12, DevicePath, 9);

                    if (buffer[0] != 0xb0)
                    {
                        FwUpdateStatus[0] -= 1;
                        CheckCMDOK = true;
                    }
                    else
                    {
                        if (buffer[0] == 0xb0)
                        {
                            CheckCMDOK = true;
                        }
                    }

                }
                else
                {
                    CheckCMDOK = true;
                }

            }

        }
        /// <summary>
        /// Each tick with CheckCMDOK set sends block FwUpdateStatus[0] as a 2053-byte report: bytes
        /// 0x0a, 0x10, the block index and the checksum, then 2048 data bytes and a trailing zero.
        /// After block 22 the counter is 23, and two more ticks take it to 25, which ends the
        /// update.
        /// </summary>
        private void UpdateFirmwareTimer_Tick(object sender, EventArgs e)
        {

            if (CheckCMDOK)
            {
                if (FwUpdateStatus[0] >= FWBlock)
                {
                    // Replies are no longer polled once every block has been sent.
                    GetCommandStatus.Stop();
                    FwUpdateStatus[0]++;
                    if (FwUpdateStatus[0] == FWBlock+2)
                    {
                        UpdateFirmwareTimer.Stop();

                        // DevicePath2 gets this command both before and after the setup reports
                        // sent to DevicePath.
                        Functions.SetFeature(new byte[] { 0x00, 0xc4, 0x01, 0x00, 0x00 }, DevicePath2);

                        Functions.HIDSetFeature(new byte[] { 0x0C, 0xde, 0x8c, 0x00, 0x01 }, DevicePath, 12, 0);


                        Functions.HIDSetFeature(new byte[] { 0x0C, 0xde, 0x89, 0x00, 0x28 }, DevicePath, 12, 0);


                        Functions.HIDSetFeature(new byte[] { 0x0C, 0xde, 0x8b, 0x00, 0x50 }, DevicePath, 12, 0);
                        ResultText.Text = MainPage.Language.Text04;
                        ok.Visibility = Visibility.Hidden;
                        close.Visibility = Visibility.Hidden;
                        Finish.Visibility = Visibility.Visible;
                        Finish.IsEnabled = true;

                        Functions.SetFeature(new byte[] { 0x00, 0xc4, 0x01, 0x00, 0x00 }, DevicePath2);
                        if (silent)
                        {
                            Environment.Exit(1);

                        }

                    }
                   
                }
                else
                {

                    // Fills 50–100%: block 0 shows about 52.2 and block 22 shows 100.
                    progress.Value = 50 + ((FwUpdateStatus[0] + 1.0) / FWBlock * 50.0);
                    byte[] buffer = new byte[2048 + 5];
                    byte u8checksum = 0;

                    // Copies block n from FWFILE offsets 2048n to 2048n+2047 into the buffer from
                    // index 4; for example, block 2 reads 4096 to 6143.
                    for (int i = 2048 * FwUpdateStatus[0]; i < (2048 * (FwUpdateStatus[0] + 1)); i++)
                    {
                        buffer[i - (2048 * FwUpdateStatus[0]) + 4] = Define.FWFILE[i];
                    }
                    buffer[0] = 0x0a; // UserDefine ID
                    buffer[1] = 0x10; // Remap ID
                    buffer[2] = Convert.ToByte(FwUpdateStatus[0]); // Block ID
                    buffer[3] = 0; // checksum
                    // The checksum covers only the data, using the constructor's negation; index
                    // 2052 stays zero and adds nothing.
                    for (int i = 4; i < (2048 + 5); i++)
                    {
                        u8checksum += buffer[i];
                    }

                    if (u8checksum != 0)
                    {
                        u8checksum = Convert.ToByte((255 - u8checksum) + 1);
                    }
                    buffer[3] = u8checksum;
                    // On a failed send the counter is not advanced, so the next tick retries the
                    // same block.
                    if (!Functions.SetFeature(buffer, DevicePath))
                    {
                        SendFailures = SendFailures + 1;
                        if (SendFailures == 10)
                        {
                            UpdateFirmwareTimer.Stop();
                            GetCommandStatus.Stop();
                            close.Visibility = Visibility.Visible;
                            close.IsEnabled = true;
                            ResultText.Text = MainPage.Language.Text05;
                            if (silent)
                            {
                                Environment.Exit(2);
                            }
                            return;
                        }
                        return;
                    }
                    // Advances before the reply arrives; GetCommandStatus_Tick steps back on a bad
                    // reply.
                    FwUpdateStatus[0]++;
                    GetCommandStatus.Start();
                    CheckCMDOK = false;
                    // Later blocks go out every 500 ms at most, instead of waiting the first 1 s.
                    UpdateFirmwareTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
                }
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

            // Hooks the timer handlers before start() can run.
            SetWinFormControl();
            MainPage.Language.LanguageSelect();

            // A device already in ISP mode skips the handshake and ISPLibrary updates it directly,
            // with the window hidden when -s is given.
            if (Sonix.SnxISP_GetDevNum(0x12CF, 0x36) != 0)
            {

                if (App.Args != null)
                {
                    for (int i = 0; i < App.Args.Length; i++)
                    {
                        if (App.Args[i] == "-s")
                        {
                            silent = true;
                            CheckFW.Visibility = Visibility.Hidden;
                            ResultText_Copy.Visibility = Visibility.Hidden;
                            Visibility = Visibility.Collapsed;



                            ISPLibrary.SonixUpdate.Start();
                            return;
                        }
                    }
                }
                CheckFW.Visibility = Visibility.Hidden;
                ResultText_Copy.Visibility = Visibility.Hidden;

                ResultText.Text = MainPage.Language.Text03;
                close.Visibility = Visibility.Hidden;
                ok.Visibility = Visibility.Hidden;


                ISPLibrary.SonixUpdate.Start();
                ResultText.Text = MainPage.Language.Text03;
                return;
            }

            bool replied;
            int tries = 0;


            // Up to 31 attempts: the loop stops when a reply starts with 0xb0 or when tries
            // reaches 31, and continue jumps straight to the while test.
            do
            {
                tries = tries + 1;

                //嘗試跟8.0的firnware取得通訊
                Functions.SetFeature(new byte[] { 12, 196, 8, 00 }, DevicePath);


                // get fw version
                FWVersion = Functions.GetFeature(12, DevicePath, 9);

                //無效數據，持續嘗試fw通訊
                if (FWVersion[0] != 0xb0)
                {
                    replied = false;
                    continue;
                }
                else
                {
                    replied = true;
                    break;
                }

            } while (tries <= 30 && !replied);



            // With -s the window is hidden, and after a valid reply the code picks ISP or the
            // block update without waiting for ok.
            if (App.Args != null)
            {

                for (int i = 0; i < App.Args.Length; i++)
                {
                    if (App.Args[i] == "-s")
                    {
                        #region silent模式
                        silent = true;
                        CheckFW.Visibility = Visibility.Hidden;
                        ResultText_Copy.Visibility = Visibility.Hidden;
                        Visibility = Visibility.Collapsed;
                        //判斷是否有fw通訊
                        if (FWVersion[0] == 0xb0)
                        {
                            //判斷firmware版號是否可支援，不可支援進入ISP模式
                            if ((FWVersion[3] <= oldver && isBoot == 0x4201) || (FWVersion[3] <= 0x9 && isBoot == 0x4200))
                            {
                                Window1 wd = new Window1();
                                wd.Owner = this;
                                wd.Left = this.Left;
                                wd.Top = this.Top;
                                wd.Show();
                                ISPLibrary.SonixUpdate.Start();
                                return;
                            }
                            else
                            {
                                //firmware版號可支援，進入更新流程
                                start();
                                return;
                            }
                        }
                        else
                        {
                            //沒有firmware通訊進入ISP模式
                            ISPLibrary.SonixUpdate.Start();
                            return;
                        }
                        #endregion
                    }
                }
            }
            // Without "-s", an unsupported version or no valid reply goes to ISP at once.
            // Otherwise the user confirms with ok, which calls start().
            if (FWVersion[0] == 0xb0)
            {
                // Same version rule as the silent path: version byte 78 with isBoot 0x4201, or 9
                // with 0x4200, goes to ISP, while 79 or 10 continues.
                if ((FWVersion[3] <= oldver && isBoot == 0x4201) || (FWVersion[3] <= 0x9 && isBoot == 0x4200))
                {
                    Window1 wd = new Window1();
                    wd.Owner = this;
                    wd.Left = this.Left;
                    wd.Top = this.Top;
                    wd.Show();


                    CheckFW.Visibility = Visibility.Hidden;
                    ResultText_Copy.Visibility = Visibility.Hidden;

                    ResultText.Text = MainPage.Language.Text03;
                    close.Visibility = Visibility.Hidden;
                    ok.Visibility = Visibility.Hidden;


                    ISPLibrary.SonixUpdate.Start();
                    ResultText.Text = MainPage.Language.Text03;

                    return;
                }


            }

            // Sets the button and prompt texts from the language table and leaves ok and close
            // enabled for the user's choice.
            close.Content = MainPage.Language.Text_11;
            ok.Content = MainPage.Language.Text09;
            Finish.Content = MainPage.Language.Text08;
            ResultText_Copy.Text = MainPage.Language.Text223;
            close.Visibility = Visibility.Visible;
            ok.Visibility = Visibility.Visible;
            Finish.Visibility = Visibility.Hidden;
            close.IsEnabled = true;
            ok.IsEnabled = true;

            if (FWVersion[0] == 0xb0)
            {
                ok.Content = MainPage.Language.Text09;
                ResultText.Text = MainPage.Language.Text_12;
            }



            // Replaces the prompt built above with the ISP progress view when the handshake never
            // got a valid reply.
            if (FWVersion[0] != 0xb0)
            {
                CheckFW.Visibility = Visibility.Hidden;
                ResultText_Copy.Visibility = Visibility.Hidden;

                ResultText.Text = MainPage.Language.Text03;
                close.Visibility = Visibility.Hidden;
                ok.Visibility = Visibility.Hidden;

                ISPLibrary.SonixUpdate.Start();




            }

        }
        /// <summary>
        /// Starts the EEPROM pass only after a valid version reply; the worker handlers are
        /// attached on each call.
        /// </summary>
        private void start()
        {
            if (FWVersion[0] == 0xb0)
            {
                // Start Loading Data
                Load.WorkerReportsProgress = true;
                Load.WorkerSupportsCancellation = true;
                Load.DoWork += new DoWorkEventHandler(LoadDataProgress);
                Load.ProgressChanged += new ProgressChangedEventHandler(LoadProgressChanged);
                Load.RunWorkerCompleted += new RunWorkerCompletedEventHandler(LoadProgressComplete);
                Load.RunWorkerAsync();
            }
            // Hides the buttons so the update cannot be restarted or closed from the window while
            // it runs.
            ok.Visibility = Visibility.Hidden;
            close.Visibility = Visibility.Hidden;
            Finish.Visibility = Visibility.Hidden;
            ResultText.Text = MainPage.Language.Text03;
        }


        /// <summary>
        /// Drags only from the top strip, 390 by 35 pixels, using the position saved by
        /// Window_MouseMove. DragMove throws InvalidOperationException if the left button is
        /// already up, and that exception is ignored.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if ((WindowMouseXY.X < 390) & (WindowMouseXY.Y < 35))
                {
                    this.DragMove();
                }
            }
            catch (InvalidOperationException)
            {
                return;
            }
        }

        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            WindowMouseXY = Mouse.GetPosition(this);

        }

        private void ok_Click(object sender, RoutedEventArgs e)
        {
            CheckFW.Visibility = Visibility.Hidden;
            ResultText_Copy.Visibility = Visibility.Hidden;
            start();
        }



        /// <summary>
        /// Exits with code 1 when the finished text is shown, otherwise with code 2.
        /// </summary>
        private void close_Click(object sender, RoutedEventArgs e)
        {
            if (ResultText.Text != MainPage.Language.Text04)
            {
                Environment.Exit(2);
            }
            else
            {
                Environment.Exit(1);
            }

        }


        /// <summary>
        /// Stores the inverse of the checkbox to match the constructor's read, so checking the box
        /// writes "FALSE". Registry errors are ignored.
        /// </summary>
        private void CheckFW_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software", true).CreateSubKey("BRIVERIA");
                Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software", true).OpenSubKey("BRIVERIA", true).CreateSubKey("ROG Armoury");
                Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software", true).OpenSubKey("BRIVERIA", true).OpenSubKey("ROG Armoury", true).SetValue("CheckFirmware", "FALSE");
            }
            catch (System.Exception)
            {
                return;
            }

        }

        /// <summary>
        /// Writes "TRUE", which the constructor reads back as an unchecked box.
        /// </summary>
        private void CheckFW_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {


                Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software", true).CreateSubKey("BRIVERIA");
                Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software", true).OpenSubKey("BRIVERIA", true).CreateSubKey("ROG Armoury");
                Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software", true).OpenSubKey("BRIVERIA", true).OpenSubKey("ROG Armoury", true).SetValue("CheckFirmware", "TRUE");
            }
            catch (System.Exception)
            {
                return;
            }

        }

    }
}

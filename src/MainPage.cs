using System.Globalization;

/// <summary>
/// Holds the window's texts.
/// </summary>
public class MainPage
{
    /// <summary>
    /// The window's texts in the language of the current UI culture.
    /// </summary>
    public static class Language
    {
        public static string Text03;
        public static string Text04;
        public static string Text05;
        public static string Text08;
        public static string Text09;
        public static string Text_11;
        public static string Text_12;
        public static string Text223;

        /// <summary>
        /// Traditional Chinese for zh-TW and zh-HK, English for every other culture.
        /// </summary>
        public static void LanguageSelect()
        {
            string name = CultureInfo.CurrentUICulture.Name;
            if (name == "zh-TW" || name == "zh-HK")
            {
                Text03 = "韌體更新中，請勿拔除滑鼠。";
                Text04 = "韌體更新完成。";
                Text05 = "韌體更新失敗。";
                Text08 = "完成";
                Text09 = "更新";
                Text_11 = "取消";
                Text_12 = "有新的韌體，是否立即更新？";
                Text223 = "不再提醒";
            }
            else
            {
                Text03 = "Updating the firmware. Do not unplug the mouse.";
                Text04 = "The firmware update is finished.";
                Text05 = "The firmware update failed.";
                Text08 = "Finish";
                Text09 = "Update";
                Text_11 = "Cancel";
                Text_12 = "A new firmware is ready. Update now?";
                Text223 = "Don't remind me again";
            }
        }
    }
}

/*
 * Switches the UI culture and checks that LanguageSelect fills the texts in Traditional Chinese
 * for zh-TW and in English otherwise.
 */
using System.Globalization;
using Xunit;

namespace SPATHAMouseFirmwareUpdate.Tests
{
    public class MainPageTests
    {
        [Fact]
        public void LanguageSelectFollowsTheUICulture()
        {
            CultureInfo culture = CultureInfo.CurrentUICulture;
            try
            {
                CultureInfo.CurrentUICulture = new CultureInfo("zh-TW");
                MainPage.Language.LanguageSelect();
                Assert.Equal("韌體更新完成。", MainPage.Language.Text04);
                Assert.Equal("不再提醒", MainPage.Language.Text223);

                // fr-FR is neither zh-TW nor zh-HK, so the English branch is taken.
                CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
                MainPage.Language.LanguageSelect();
                Assert.Equal("The firmware update is finished.", MainPage.Language.Text04);
                Assert.Equal("Don't remind me again", MainPage.Language.Text223);
            }
            finally
            {
                // Restores the caller's culture even when an assert throws, so later code on this
                // thread keeps it.
                CultureInfo.CurrentUICulture = culture;
            }
        }
    }
}

/*
 * Checks that texts follow the language set last, whether set by hand or taken from the device,
 * and that a key with no text reads back as the key itself.
 */
using UnityEngine;
using Xunit;

public class LocalizationTests
{
    [Fact]
    public void LanguageSwitchChangesTheTexts()
    {
        Host.Reset();
        LTLocalization.ManualSetLanguage(SystemLanguage.English);
        Assert.Equal("OK", LTLocalization.GetText("Common_OK"));
        // The language code is turned into its enum first, so one setter serves both English and
        // Chinese.
        LTLocalization.ManualSetLanguage(LTLocalization.GetLanguageEnum("CN"));
        Assert.Equal("CN", LTLocalization.GetCurrentLangauage());
        Assert.Equal(SystemLanguage.ChineseSimplified, LTLocalization.GetCurrentLangauageEnum());
        Assert.Equal("确定", LTLocalization.GetText("Common_OK"));
        LTLocalization.Init();   // follows the device: English here
        Assert.Equal("EN", LTLocalization.GetCurrentLangauage());
        Assert.Equal("OK", LTLocalization.GetText("Common_OK"));
    }

    [Fact]
    public void AMissingKeyEndsItsFamilyAndShowsAsTheKey()
    {
        Host.Reset();
        LTLocalization.Init();
        Assert.True(LTLocalization.HaveText("Plot_Sec_0_0_2"));
        // The second key exists but the third does not, so a numbered run of plot lines stops at
        // its first gap.
        Assert.False(LTLocalization.HaveText("Plot_Sec_0_0_3"));
        Assert.Equal("Plot_Sec_0_0_3", LTLocalization.GetText("Plot_Sec_0_0_3"));
    }
}

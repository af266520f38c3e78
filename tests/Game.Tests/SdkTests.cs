/*
 * Starts the title with a signature check that refuses the licence and asks to quit. It then sends
 * a coin purchase that is not approved and checks that the saved gold does not change.
 */
using UnityEngine;
using Xunit;

public class SdkTests
{
    [Fact]
    public void LicenceRefusesAndAStorePurchaseFailsWithoutGold()
    {
        Host.Reset();
        Host.LoadScene("Main");
        // The quit request comes within a second, but the host keeps running frames, so the save
        // files still finish loading.
        Assert.True(Host.RunUntil(() => Host.QuitRequested, 1));   // the signature check refused
        Assert.Contains("GetSignature", Host.AndroidCalls);
        Host.RunUntil(() => XmlOperation.isLoaded, 5);             // the test goes on behind it
        Host.LoadScene("WorldMap");
        Host.RunFrames(1);
        int gold = XmlOperation.LoadHeroInfoData()[HeroInfomationType.Gold];
        CoinsWindow.instance.OnCoinsButtonClick(null);             // as WorldMap's purchase button
        SDKInterface.Instance().Purchase(PurchaseType.coin99, CoinsWindow.instance.GetInstanceID());   // as its first coin button
        Host.RunFrames(1);
        Assert.Contains("Purchase g7_tgaa011609002.coins1.99", Host.AndroidCalls);
        Assert.Contains(Host.LogLines, l => l.StartsWith("PurchaseFailed"));
        // Gold is read back after the failed purchase and must match the amount saved before it.
        Assert.Equal(gold, XmlOperation.LoadHeroInfoData()[HeroInfomationType.Gold]);
    }
}

/*
 * Checks that a FindShopItemShow's timed steps fire neither early nor late by stepping simulated
 * time on the test host.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TweenTests
{
    // FindShopItemShow (gold): after 1.75 s its sequence shows the item, 1 s later it removes the show.
    [Fact]
    public void SequenceCallbacksFireInOrderAtTheirTimes()
    {
        Host.Reset();
        var show = new GameObject("ShopItemShow").AddComponent<FindShopItemShow>();
        show.ima = show.gameObject.AddComponent<Image>();
        show.textGo = new GameObject("Score");
        show.go = new GameObject("Item");
        // Hidden first, so the later activeSelf check passes only once the sequence shows it.
        show.go.SetActive(false);
        show.DisplauShopitem();
        Host.RunSeconds(1.7f);
        Assert.False(show.go.activeSelf);
        Host.RunSeconds(0.1f);
        Assert.True(show.go.activeSelf);
        Host.RunSeconds(0.9f);
        // Unity reports a destroyed object as null, so these checks bracket the removal between
        // 2.7 s and 2.8 s.
        Assert.True(show != null);
        Host.RunSeconds(0.1f);
        Assert.True(show == null);
    }
}

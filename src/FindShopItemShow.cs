/*
 * Plays a pickup effect for a shop item. After a delay it shows go with a coin sound, raises it to
 * local Y 100 over one second, then destroys the whole object. The two entry points differ only in
 * the sprite, whether textGo shows, and the length of the delay.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 发现商店物品特效显示
/// </summary>
public class FindShopItemShow : TailAfterUI
{
    public GameObject go;//物品
    public GameObject textGo;//分数文字

    public Image ima;//显示的图片
    public Sprite goldSp;//金币的专属图片
    public Sprite GBSp;//万能豆
    public Sprite PBSp;//强化豆
    public Sprite FFSp;//寒霜箭



    /// <summary>
    /// 显示一个商店物品
    /// </summary>
    /// <param name="type"></param>
    public void DisplauShopitem(ShopItemType type)
    {
        textGo.SetActive(false);
        // Types not listed here leave ima with whatever sprite it already had.
        switch (type)
        {
            case ShopItemType.GreenBean:
                ima.sprite = GBSp;
                break;
            case ShopItemType.PowerfulBean:
                ima.sprite = PBSp;
                break;
            case ShopItemType.TheFrostFalls:
                ima.sprite = FFSp;
                break;
        }

        ima.SetNativeSize();
        Sequence sequence = DOTween.Sequence();
        // Timeline: a 1.5 s wait, then the reveal and sound, then a 1 s rise, then destroy, so the
        // effect lives about 2.5 s.
        sequence.AppendInterval(1.5f)
            .AppendCallback(() =>
            {
                go.SetActive(true);
                AudioController.Instance.SoundPlay(AudioName.Common_Gold, transform, false, true, 0f);
            })
            .Append(go.transform.DOLocalMoveY(100, 1))
            .AppendCallback(() =>
            {
                Destroy(gameObject);
            });
    }


    /// <summary>
    /// 金币专属的显示
    /// </summary>
    public void DisplauShopitem()
    {
        ima.sprite = goldSp;
        textGo.SetActive(true);
        Sequence sequence = DOTween.Sequence();
        // Gold waits 1.75 s instead of 1.5 s, so it is destroyed about 2.75 s after the call.
        sequence.AppendInterval(1.75f)
            .AppendCallback(() =>
            {
                go.SetActive(true);
                AudioController.Instance.SoundPlay(AudioName.Common_Gold, transform, false, true, 0f);
            })
            .Append(go.transform.DOLocalMoveY(100, 1))
            .AppendCallback(() =>
            {
                Destroy(gameObject);
            });
    }
}

/*
 * Shows a target's bars, skill icon and floating reward popups, placed by TailAfterUI. SetPercent
 * fills one of two bar images, and only while a target is set. DestoryBoold(float) removes the bar
 * parts and clears the target, then either destroys the panel after a delay or sets delete. With
 * delete set, a popup that finishes destroys the whole panel.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// 这个脚本是用来显示怪物血量之类的玩意，可能需要血量护盾能量等，
/// 这里只保留接口，实际实现
/// </summary>
public class UIInfoPanel : TailAfterUI
{
    public Image va0;
    public Image va1;
    public Image skillIcon;

    public GameObject backImageGo;
    private bool delete;
    private GameObject energy;
    /// <summary>
    /// 用来给敌人显示百分比的方法
    /// </summary>
    /// <param name="percent"></param>
    /// <param name="index"></param>
    public void SetPercent(float percent,int index=0)
    {
        if (target != null)
        {
            if (index==0)
            {
                // Index 0 fills va0 and 1 fills va1; any other index does nothing.
                va0.fillAmount = percent;
            }
            else if (index==1)
            {
                va1.fillAmount = percent;
            }
        }
    }

    public void DestoryBoold(float deadTime)
    {
        if (va0 != null)
        {
            Destroy(va0.gameObject);
        }
        if (backImageGo!=null)
        {
            Destroy(backImageGo);
        }
        if (va1!=null)
        {
            Destroy(va1.gameObject);
        }
        if (skillIcon != null)
        {
            Destroy(skillIcon.gameObject);
        }
        // With deadTime 0 the panel stays until a popup's completion callback sees delete and
        // destroys it.
        if (deadTime != 0)
        {
            StartCoroutine(DestroySelf(deadTime));
        }
        else
        {
            delete = true;
        }

        if (target != null)
        {
            lastPosition = target.gameObject.transform.position;
        }

        target = null;
    }


    public void DestoryBoold()
    {
        Destroy(gameObject);
    }


    public void DisplayResources(HeroInfomationType type,int awardValue)
    {
        // A zero award shows no popup and plays no sound.
        if (awardValue == 0)
            return;

        GameObject go;
        if (type == HeroInfomationType.EXP)
        {
            go = LevelManager.instance.GetPrefabInDict("Prefabs/UI/Other/SpecialDiamond");
        }
        else
        {
            go = LevelManager.instance.GetPrefabInDict("Prefabs/UI/Other/Gold");
        }

        if (type==HeroInfomationType.EXP)
        {
            AudioController.Instance.SoundPlay(AudioName.Common_Diamond, transform);
        }
        else
        {
            AudioController.Instance.SoundPlay(AudioName.Common_Gold, transform);
        }
        GameObject go2 = Instantiate(go);
        Text text = go2.transform.GetChild(0).GetComponent<Text>();

        LTLocalization.SetText(text, awardValue.ToString());
        go2.name = go2.name.Replace("(Clone)", string.Empty);

        go2.transform.SetParent(transform);
        go2.transform.localPosition =Vector3.zero;
        go2.transform.localScale = Vector3.one;

        go2.transform.DOLocalMoveY(50, 1.5f).OnComplete(()=>
        { 
            // Once delete is set, the popup's parent, this panel, is destroyed instead of just the
            // popup.
            Destroy(delete?go2.transform.parent.gameObject:go2);
        });
    }

    /// <summary>
    /// 显示能量
    /// </summary>
    /// <param name="awardValue"></param>
    /// <param name="destory">表示是否销毁，避免游戏已经重开</param>
    public void DisplayEnergy(int awardValue, bool destory)
    {
        if (awardValue == 0)
            return;

        GameObject go = LevelManager.instance.GetPrefabInDict("Prefabs/UI/Other/Energy");
        GameObject go2 = null;
        // One energy popup is reused: the first call instantiates it and caches it in energy,
        // later calls reactivate it.
        if (energy == null)
        {
            go2 = Instantiate(go);
          
        }
        else
        {
            go2 = energy;
        }
        if (energy == null)
            energy = go2;
        go2.SetActive(true);
        Text text = go2.transform.GetChild(0).GetComponent<Text>();

        LTLocalization.SetText(text, awardValue.ToString());
        go2.name = go2.name.Replace("(Clone)", string.Empty);

        ScriptHelper.LocalReset(go2.transform, transform);

        // SetUpdate(true) runs this tween on unscaled time, so it finishes even while the time
        // scale is zero.
        go2.transform.DOLocalMoveY(50, 1.5f).SetUpdate(true).OnComplete(() =>
        {
            if (destory)
                Destroy(delete ? go2.transform.parent.gameObject : go2);
            else
            {
                ScriptHelper.LocalReset(go2.transform);
                go2.SetActive(false);
            }
        });
    }
}

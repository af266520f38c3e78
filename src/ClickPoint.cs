/*
 * Shows a click marker either at a ground hit point or attached to a clicked enemy, and animates
 * it growing while its bottom sprite fades, before handing it back under this object. The marker
 * is created from a prefab on first use and then reused. Its animation sequence is built once,
 * kept paused and restarted on every click. Two coroutines provide a delay, either scaled or
 * unaffected by time scale, before running a callback.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.AI;

public class ClickPoint : MonoBehaviour
{
    /// <summary>
    /// 何时设置成透明的时间限制
    /// </summary>
    public float unActiveTime = 1.5f;

    public AnimationCurve scaleCurve;

    public RectTransform ScreenClick;
    public Transform agentClick;
    public Transform EnemyClick;
    public GameObject enemyClickPrefab;

    /// <summary>
    /// The marker grows from scaleSmallLimit to scaleBigLimit, 0.75 to 1.5 by default, over
    /// unActiveTime.
    /// </summary>
    public float scaleBigLimit  =   1.5f;
    public float scaleSmallLimit=   0.75f;

    Coroutine agentAutoSetCor;

    Sequence tweenScreenClick;
    Sequence tweenEnemyClick;
    RectTransform rect;
  
    Camera uiCam;
    
    /// <summary>
    /// 点击地面和敌人的位置标志
    /// </summary>
    public void SetPosition(Vector3 mousePosition,RaycastHit hit,Transform enemy = null)
    {
        if (enemy   ==  null)
        {
            if (EnemyClick  ==  null)
            {
                EnemyClick  =   GameObject.Instantiate<GameObject>(enemyClickPrefab, transform, false).transform;
                EnemyClick.name =   EnemyClick.name.Replace("(Clone)",string.Empty);
                // A new marker invalidates the old sequence, which targeted the previous object,
                // so the sequence is rebuilt below.
                tweenEnemyClick =   null;
            }
				
				// The marker is unparented so it stays at the world hit point.
				EnemyClick.transform.SetParent(null);
				
				EnemyClick.position =   hit.point;
                // Rotation is taken from the hit normal treated as Euler angles.
                EnemyClick.rotation =   Quaternion.Euler(hit.normal);

                if (tweenEnemyClick ==  null)
               {
                   SpriteRenderer bottom   = EnemyClick.Find("bottom").GetComponent<SpriteRenderer>();
                   // Built once and paused with auto-kill off so Restart can replay it; at the end
                   // the marker goes back under this object through ScriptHelper.LocalReset.
                   tweenEnemyClick =    DOTween.Sequence().SetAutoKill(false).Pause();
                   tweenEnemyClick
                   .Append(EnemyClick.DOScale(scaleBigLimit,unActiveTime).SetEase(scaleCurve))
                   .Join(bottom.DOFade(0.15f,unActiveTime))
                   .AppendCallback(delegate() 
                   {
					   	ScriptHelper.LocalReset(EnemyClick ,transform, false);
                   });
               }

                // Scale is reset before each restart so every click starts small.
                EnemyClick. localScale= Vector3.one * scaleSmallLimit; 
                tweenEnemyClick.Restart();

                EnemyClick.gameObject.SetActive(true);
        }
        else
        {
            if (EnemyClick  ==  null)
            {
                EnemyClick  =   GameObject.Instantiate<GameObject>(enemyClickPrefab, transform, false).transform;
                EnemyClick.name =   EnemyClick.name.Replace("(Clone)",string.Empty);
                tweenEnemyClick =   null;
            }
			//本体直接子物体的Body作为父物体是影响到lsp的范围 锁定为定点
			Transform shadow	=	enemy.Find("Body/Shadow");
			if (shadow	!=	null)
			{
				ScriptHelper.LocalReset(EnemyClick,shadow,true);
			}
			else
			{
				ScriptHelper.LocalReset(EnemyClick,enemy,true);
			}
			
			
                // World rotation is cleared so the marker ignores the enemy's facing.
                EnemyClick.rotation =   Quaternion.identity;

               if (tweenEnemyClick ==  null)
               {
                   SpriteRenderer bottom   = EnemyClick.Find("bottom").GetComponent<SpriteRenderer>();

                   // Same sequence as in the ground case; here the settings are applied after the
                   // steps instead of before.
                   tweenEnemyClick  =   DOTween.Sequence();
                   tweenEnemyClick
                   .Append(EnemyClick.DOScale(scaleBigLimit,unActiveTime).SetEase(scaleCurve))
                   .Join(bottom.DOFade(0.15f,unActiveTime))
                   .AppendCallback(delegate() 
                   {
					   ScriptHelper.LocalReset(EnemyClick ,transform, false);
                   })
                    .SetAutoKill(false)
					.Pause();
               }
				
				EnemyClick.localScale = Vector3.one * scaleSmallLimit; 
                tweenEnemyClick.Restart();

                EnemyClick.gameObject.SetActive(true);
        }
    }
	/// <summary>
	/// 设置下次移动的目标点
	/// </summary>
    public void SetAgentClick(NavMeshAgent agent)
    {
    }
	
	/// <summary>
	/// 关闭下次行进点
	/// </summary>
    public void CloseAgentClick()
    {
    }

    IEnumerator YieldToSetAgentClick(NavMeshAgent agent)
    {
        yield return null;
    }

    IEnumerator AutoSetActive(bool unScale,System.Action ac)
    {
        if(unScale)
        {
            // unScale selects real-time waiting, so the delay still elapses when the time scale is
            // zero.
            yield return GetYieldTimeWithoutTimeScale(unActiveTime);
        }
        else
        {
            yield return Yielders.GetWaitForSeconds(unActiveTime);
        }
        // The callback runs once, after the wait.
        ac();
    }

    IEnumerator GetYieldTimeWithoutTimeScale(float time)
    {
        float startTime =   Time.realtimeSinceStartup;

        float targetTime =  startTime +time;
    
        // Adds the unscaled frame time each frame until the target is reached; at 60 fps a 1.5 s
        // wait takes about 90 frames.
        while (startTime < targetTime)
        {
            startTime   +=  Time.unscaledDeltaTime;                       
            yield return    null;
        }
    }
}

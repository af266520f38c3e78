/*
 * Spawns a summoned boar that rises into view and sinks away with DOTween, and, when its challenge
 * buff is on, slows the first player who enters its rush trigger. OnTriggerEnter records that
 * player's Combat in currCombat and gives it a long slow; OnTriggerExit or OnDisable then swaps it
 * for a short slow and clears the record. SetSlowly must run before contact to set the slow
 * strength, exit duration, buff flag and the callback that OnDisable reports back through with the
 * stored index.
 */
using DG.Tweening;
using UnityEngine;

public class BoarSummon : MonoBehaviour
{
    [SerializeField]
    public GameObject go;
    [SerializeField]
    private Transform body;
    [SerializeField]
    private GameObject effect;
    [SerializeField]
    private Collider rushCollider;

    [SerializeField]
    private bool challengeBuff;


    private Combat currCombat;

    private int index;
    private ActionGoInt resumeAc;

    private float slowlyLevel = 0.3f;
    private float slowlyDurationWithExit = 0.5f;

    /// <summary>
    /// Turns the collider on before the 0.75 s rise to local Y 0, so contact counts from the start
    /// of the rise.
    /// </summary>
    public void Appear()
    {
        go.SetActive(true);
        rushCollider.enabled = true;
        body.DOLocalMoveY(0, 0.75f);
    }

    /// <summary>
    /// Turns the collider off at once, sinks the body to local Y -2.2 over 0.75 s, and hides go
    /// only when the tween completes.
    /// </summary>
    public void Disappear()
    {
        rushCollider.enabled = false;
        body.DOLocalMoveY(-2.2f, 0.75f).OnComplete(() =>
        {
            go.SetActive(false);
        });
    }

    /// <summary>
    /// Stores the settings that later triggers read; with challengeBuff false the effect object is
    /// hidden and both trigger handlers return early.
    /// </summary>
    public void SetSlowly(float slowlyLevel,float slowluDuration, int index, bool challengeBuff, ActionGoInt resumeAc)
    {
        this.slowlyLevel = slowlyLevel;
        this.slowlyDurationWithExit = slowluDuration;
        this.index = index;
        this.resumeAc = resumeAc;
        this.challengeBuff = challengeBuff;
        if (!challengeBuff)
        {
            effect.SetActive(false);
        }
    }

    /// <summary>
    /// A player still inside when the boar is disabled gets the short exit slow, so the long slow
    /// does not stay on them.
    /// </summary>
    private void OnDisable()
    {
        if (currCombat != null)
        {
            AddSlowlyWithExit();
        }

        if (resumeAc!=null)
        {
            resumeAc(gameObject, index);    
        }
    }
    /// <summary>
    /// Only one player is tracked at a time; while currCombat is set, further entries are ignored.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (!challengeBuff)
        {
            return;
        }
        if (currCombat!=null)
        {
            return;
        }
        AddSlowlyInfinit(other);
    }

    private void OnTriggerExit(Collider other)
    {
        if (!challengeBuff)
        {
            return;
        }
        if (currCombat == null)
        {
            return;
        }
        AddSlowlyWithExit(other);
    }

    /// <summary>
    /// Passes 100 where the exit slow passes slowlyDurationWithExit, and reuses the
    /// "BoarSummonSlowly" child on the player if it already exists.
    /// </summary>
    private void AddSlowlyInfinit(Collider other)
    {
        if (other.transform.CompareTag("Player"))
        {
            var player = other.GetComponent<Combat>();
            currCombat = player;
            Transform waveDebuff = other.transform.Find("BoarSummonSlowly");
            if (waveDebuff == null)
            {
                waveDebuff = GetWaveSlowlyEffect(other.transform);
            }
            waveDebuff.gameObject.SetActive(true);
            var slowlyDebuff = new SlowlyDebuffInfo(100, slowlyLevel, "BoarSummon", gameObject, waveDebuff.gameObject,true);
            player.AddSlowlyDebuff(slowlyDebuff);
        }
    }

    /// <summary>
    /// Compares instance IDs so that only the tracked player leaving ends the slow; any other
    /// Player exit is logged and ignored.
    /// </summary>
    private void AddSlowlyWithExit(Collider other)
    {
        if (other.transform.CompareTag("Player"))
        {
            var player = other.GetComponent<Combat>();
            var iid = currCombat.GetInstanceID();
            var piid = player.GetInstanceID();
            if (iid != piid)
            {
                Debug.Log("错误的进入和离开");
                Debug.Log(player.name);
                return;
            }
            AddSlowlyWithExit();
        }
    }

    /// <summary>
    /// Clearing currCombat at the end lets the next entering player be tracked.
    /// </summary>
    private void AddSlowlyWithExit()
    {
        Transform waveDebuff = currCombat.transform.Find("BoarSummonSlowly");
        if (waveDebuff == null)
        {
            waveDebuff = GetWaveSlowlyEffect(currCombat.transform);
        }
        waveDebuff.gameObject.SetActive(true);
        var slowlyDebuff = new SlowlyDebuffInfo(slowlyDurationWithExit, slowlyLevel, "BoarSummon", gameObject, waveDebuff.gameObject, true);
        currCombat.AddSlowlyDebuff(slowlyDebuff);
        currCombat = null;
    }


    /// <summary>
    /// Parents the effect to the target with local placement and names it "BoarSummonSlowly" so
    /// later Find calls reuse it rather than spawning another.
    /// </summary>
    private Transform GetWaveSlowlyEffect(Transform target)
    {
        GameObject effect = LevelManager.instance.GetPrefabInDict("Effects/Common/effect_xixuegui_jiansu");
        GameObject ef = Instantiate(effect, target, false);
        ef.name = "BoarSummonSlowly";
        return ef.transform;
    }
}

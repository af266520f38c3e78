/*
 * Debug keyboard shortcuts and a UI toggle. TestScr checks keys each frame: A sends an EnemyDead
 * global message and adds 500 energy, D shifts the main camera's map center by 5 on x, and the
 * number keys, backquote and Tab set a time scale. TestScr2 wires a button that alternates a
 * CanvasGroup between hidden and shown, turning the Pass children of two skill transforms off and
 * on with it.
 */
using UnityEngine;

public class TestScr : MonoBehaviour, IMsgSender
{
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.A))
        {
            QMsgDispatcher.SendGlobalMsg(this, MsgName.EnemyDead, null, 0, 0, 0, 0, 200);
            LevelManager.instance.EnergyValue += 500;
        }
        if (Input.GetKeyDown(KeyCode.D))
        {
            GameObject go = GameObject.Find("Main Camera");
            CameraDeltaMove cdm = go.GetComponent<CameraDeltaMove>();
            cdm.MoveMapCenter(new Vector3(5f, 0, 0));
        }

        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            // The instance id is passed as the key for this request; keys 1 to 4 give 1, 3, 6 and
            // 12, backquote 0.5 and Tab 0.1.
            TimeScaler.Instance.SetTimeScale(GetInstanceID(), 1);
        }
        if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            TimeScaler.Instance.SetTimeScale(GetInstanceID(), 3);
        }
        if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            TimeScaler.Instance.SetTimeScale(GetInstanceID(), 6);
        }
        if (Input.GetKeyDown(KeyCode.Alpha4))
        {
            TimeScaler.Instance.SetTimeScale(GetInstanceID(), 12);
        }
        if (Input.GetKeyDown(KeyCode.BackQuote))
        {
            TimeScaler.Instance.SetTimeScale(GetInstanceID(), 0.5f);
        }
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            TimeScaler.Instance.SetTimeScale(GetInstanceID(), 0.1f);
        }
    }
}

public class TestScr2 : MonoBehaviour
{
    public CanvasGroup cg;
    public UnityEngine.UI.Button btn;
    public Transform skill1;
    public Transform skill2;
    private Transform pass1;
    private Transform pass2;
    /// <summary>
    /// Tracks visibility as 1 or 0; it starts at 1, so the first click hides.
    /// </summary>
    float value = 1f;
    void Start()
    {
        btn.onClick.AddListener(OnCG);
    }
    void OnCG()
    {
        // Pass children are looked up on click and again while still missing; a missing one is
        // skipped below.
        if (pass1 == null)
        {
            pass1 = skill1.transform.Find("Pass");
        }
        if (pass2 == null)
        {
            pass2 = skill2.transform.Find("Pass");
        }
        if (value == 1)
        {
            cg.alpha = 0;
            value = 0;
            if(pass1 != null)
                pass1.gameObject.SetActive(false);
            if (pass2 != null)
                pass2.gameObject.SetActive(false);
        }
        else
        {
            cg.alpha = 1;
            value = 1;
            if (pass1 != null)
                pass1.gameObject.SetActive(true);
            if (pass2 != null)
                pass2.gameObject.SetActive(true);
        }
    }
}

/*
 * Handles a rune trigger zone with two visual states: effect_A while untriggered and effect_B once
 * triggered. When a Player-tagged collider enters, it broadcasts RuneTrigger with its own name and
 * plays a sound chosen by that name. Init caches the collider and both children lazily; every
 * entry point calls it first while effectA is still null.
 */
using UnityEngine;

public class RuneEffect :MonoBehaviour,IMsgSender {
    private Collider thisCollider;
    private GameObject effectA;  //特效A是未触发状态
    private GameObject effectB;  //特效B是符文触发

    void Init()
    {
        thisCollider = GetComponent<Collider>();
        effectA = transform.Find("effect_A").gameObject;
        effectB = transform.Find("effect_B").gameObject;
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            if (effectA == null)
                Init();//第一次调用时初始化

            QMsgDispatcher.SendGlobalMsg(this, MsgName.RuneTrigger, name, this);

            // Names other than Rune0 to Rune3 still send the message but play no sound.
            switch (name)
            {
                case "Rune0":
                    AudioController.Instance.SoundPlay(AudioName.Level8_Rune0, transform, false, true, 0f, true);
                    break;
                case "Rune1":
                    AudioController.Instance.SoundPlay(AudioName.Level8_Rune1, transform, false, true, 0f, true);
                    break;
                case "Rune2":
                    AudioController.Instance.SoundPlay(AudioName.Level8_Rune2, transform, false, true, 0f, true);
                    break;
                case "Rune3":
                    AudioController.Instance.SoundPlay(AudioName.Level8_Rune3, transform, false, true, 0f, true);
                    break;

            }
        }
    }

    public void SetCollider(bool b)
    {
        if (effectA == null)
            Init();//第一次调用时初始化
        thisCollider.enabled = b;
    }

    public void UnTriggerState()
    {
        if (effectA == null)
            Init();//第一次调用时初始化
        effectA.SetActive(true);
        effectB.SetActive(false);
    }

    public void EnableState()
    {
        if (effectA == null)
            Init();//第一次调用时初始化
        effectA.SetActive(false);
        effectB.SetActive(true);
    }
}

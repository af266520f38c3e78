/*
 * Uses the base death, then also hides the book object under the Bone009 bone.
 */
using UnityEngine;

public class DictionaryControl : EnemyControl
{
    public DictionaryControl() : base()
    {

    }

    protected override void DeadState()
    {
        base.DeadState();
        transform.Find("Bone009/book001").gameObject.SetActive(false);
    }
}

/*
 * Fires a hero's two configured skills toward an aim marker from the keyboard. Awake publishes the
 * instance in a static field, and Start finds the aim object and camera by name. SetGo must then
 * supply the player script and skill configs before Update's key checks can run. Each frame Update
 * flattens the aim position to height 1. On Space or V it passes that point, and the normalized
 * direction from the hero to it, to the player's UseHeroSkill.
 */
using UnityEngine;

public class EasySkiller : MonoBehaviour
{
    public static EasySkiller instan;
    public Transform gunTr;  //枪的位置
    public GameObject aim;
    public GameObject mCam;

    public Vector3 targetPoint;

    private GameObject currGo;
    private SkillDataConfig currSkill1;
    private SkillDescrConfig currSkillDescr1;

    private SkillDataConfig currSkill2;
    private SkillDescrConfig currSkillDescr2;
    private PlayerControl samScr;
    private Transform samTr;

    void Awake()
    {
        instan = this;
    }

    // Use this for initialization
    void Start()
    {
        aim = GameObject.Find("Aim(Clone)");
        mCam = GameObject.Find("Main Camera");
    }

    //设置角色与两个技能
    public void SetGo(PlayerControl scr,SkillDescrConfig skillDescr1, SkillDataConfig skillData1, SkillDescrConfig skillDescr2, SkillDataConfig skillData2)
    {

        if (scr != null)
        {
            samScr = scr;
            // When an object named Object001 exists it becomes the gun transform; otherwise the
            // gun and the hero transform both fall back to the player's own transform.
            GameObject go = GameObject.Find("Object001");
            if (go == null)
            {
                Debug.Log("Go == null");
                samTr = scr.transform;
                gunTr = scr.transform;
            }
            else
            {
                Debug.Log("Go == Object001");
                gunTr = go.transform;
                samTr = scr.transform;
            }
        }

        // A null skill data argument leaves the stored skill pair for that slot unchanged.
        if (skillData1!=null)
        {
            currSkillDescr1 = skillDescr1;
            currSkill1 = skillData1;
        }

        if (skillData2 != null)
        {
            currSkillDescr2 = skillDescr2;
            currSkill2 = skillData2;
        }

    }

    void Update()
    {
        // Y is pinned to 1, so the skill target ignores the aim marker's height; an aim at (4, 0,
        // 3) becomes (4, 1, 3).
        targetPoint = new Vector3(aim.transform.position.x, 1, aim.transform.position.z);    
        if (Input.GetKeyDown(KeyCode.Space))
        {
            Vector3 dir = (targetPoint - samTr.transform.position).normalized;
            Vector3 worldPoint = targetPoint;
            Vector3 joystickPos = targetPoint;
            samScr.UseHeroSkill(joystickPos, currSkillDescr1.Skill_Id, dir, worldPoint, currSkill1);

        }
        else if (Input.GetKeyDown(KeyCode.V))
        {
            Vector3 dir = (targetPoint - samTr.transform.position).normalized;
            Vector3 worldPoint = targetPoint;
            Vector3 joystickPos = targetPoint;
            samScr.UseHeroSkill(joystickPos, currSkillDescr2.Skill_Id, dir, worldPoint, currSkill2);
        }
    }
}

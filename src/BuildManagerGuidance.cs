/*
 * Adds a guidance check to the build-placement preview. While a guidance object is set, placing is
 * allowed only if a pointer ray hits that object on the GuidanceObj layer, and the usual tile
 * checks are then ANDed with that result. The preview follows the hit point and turns to the red
 * material when placing is not allowed. On finish, a sell sends the current level's sold value, an
 * upgrade sends the new level's cost and may send UpTower, and otherwise the building is created.
 * All three paths then start BuildOver.
 */
using UnityEngine;

public class BuildManagerGuidance : BuildManager
{
    /// <summary>
    /// Set in Init, so Init must run before MoveBuildGo uses it.
    /// </summary>
    LayerMask guidanceMask;
    public override void Init(LevelManager lvManger, GameObject samGo, PlayerControl playScr, Transform canTr,
        Camera mainCam, System.Action callBack)
    {
        base.Init(lvManger, samGo, playScr, canTr, mainCam, callBack);
        guidanceMask = LayerMask.GetMask("GuidanceObj");
    }


    //展示建造
    public override void MoveBuildGo()
    {
        Vector2 pos = Input.mousePosition;
        pos.y += realOffestY;
        //--------------------------新版--------------------------
        LayerMask mask = buildMask;
        Ray ray = cam.ScreenPointToRay(pos);
        bool canBuild = true;//指针下方有可建造的地块

        // With no guidance object set, this block is skipped and canBuild stays true, so only the
        // tile checks below decide.
        if (ShowMode.instance.currGuidanceObj != null)
        {
            //当前有指引
            if (Physics.Raycast(ray, out Hit, 50, guidanceMask))
            {
                //发送射线检测到了物体
                if (Hit.transform.name == ShowMode.instance.currGuidanceObj.name)
                {
                    //检测到指向的物体是当前需要引导的物体
                    canBuild = true;
                }
                else
                {
                    //检测到指向的物体不是当前需要引导的物体
                    canBuild = false;
                }
            }
            else
            {
                //没有检测到物体
                canBuild = false;
            }
        }

        // Hit is reassigned here and in the floor branch, so later use of Hit, such as CreateBuild
        // in BuildFinish, sees the tile or floor hit rather than the guidance hit.
        if (Physics.Raycast(ray, out Hit, 50, mask))
        {
            //发送射线检测到了物体
            switch (BuildType)
            {
                case LabType.TowerItem:
                case LabType.EnergyItem:
                    if (Hit.transform.CompareTag("TowerBase"))
                    {
                        // The AND keeps a failed guidance check from being overridden by a valid
                        // tower base.
                        canBuild = canBuild && CheckForTowerBase();
                        //建造物和出现点，也出现点和准星都不重合
                    }
                    else
                    {
                        canBuild = false;
                    }
                    break;

                case LabType.TrapItem:
                    if (Hit.transform.CompareTag("PathEnemy"))
                    {
                        //检测到的是路径上
                        canBuild = canBuild && CheckForPath(Hit.point);
                        //发置点和出发点，和鼠标指针的距离大于，怪物攻击距离
                    }
                    else
                    {
                        canBuild = false;
                    }
                    break;
            }

            currBuildGo.transform.position = Hit.point;
        }
        else if (Physics.Raycast(ray, out Hit, 50, floorMask))
        {
            // Over bare floor the preview still follows the pointer but shows as blocked.
            currBuildGo.transform.position = Hit.point;
            canBuild = false;
        }
        else
        {
            //不满足射线情况
            canBuild = false;
        }
        for (int i = 0; i < currBuildGoRenderer.Count; i++)
        {

            // Relies on oriMat being index-aligned with currBuildGoRenderer.
            currBuildGoRenderer[i].material = canBuild ? oriMat[i] : redMat;
        }

        CanBuild = canBuild;
    }
    /// <summary>
    /// 指引已经完成
    /// </summary>
    protected override void BuildFinish()
    {
        if (isSell)
        {
            smoke0.SetActive(false);
            Transform parent = SellTarget.transform.parent;
            // Destroys every sibling under the sold tower's parent except the child named
            // TowerBaseEffect.
            for (int i = 0; i < parent.childCount; i++)
            {
                if (parent.GetChild(i).name != "TowerBaseEffect")
                {
                    GameObject.Destroy(parent.GetChild(i).gameObject);
                }
            }

            int lv = currBuildTc.GetCurrLv();
            int value = 0;
            // Any level other than 1 or 2 uses Sold3.
            if (lv == 1)
            {
                value = currBuildTc.GetLvConfig().Sold1;
            }
            else if (lv == 2)
            {
                value = currBuildTc.GetLvConfig().Sold2;
            }
            else
            {
                value = currBuildTc.GetLvConfig().Sold3;
            }
            QMsgDispatcher.SendGlobalMsg(this, MsgName.DismantleValue, value);
            AudioController.Instance.SoundPlay(AudioName.Sam_finish, SAM.transform, false, true);
        }
        else if (isUp)
        {
            smoke0.SetActive(false);
            // LevelUp runs before GetCurrLv, so the cost read is for the new level; for example,
            // going from level 1 to 2 sends Cost2.
            currBuildTc.LevelUp();
            int lv = currBuildTc.GetCurrLv();
            int cost = 0;
            var configHolder = currBuildTc.GetLvConfig();
            if (lv == 1)
            {
                cost = configHolder.Cost1;
            }
            else if (lv == 2)
            {
                cost = configHolder.Cost2;
            }
            else
            {
                cost = configHolder.Cost3;
            }
            QMsgDispatcher.SendGlobalMsg(this, MsgName.BuildEnergyPay, cost, BuildType, CurrItemName);
            AudioController.Instance.SoundPlay(AudioName.Sam_finish, SAM.transform, false, true);

            //如果需要指引,返回升级成功消息;
            if (levelManager.IsGuidance)
            {
                QMsgDispatcher.SendGlobalMsg(this, MsgName.UpTower);
            }
        }
        else
        {
            //生成实体对象
            CreateBuild(Hit);
        }

        StartCoroutine(BuildOver());
    }
}

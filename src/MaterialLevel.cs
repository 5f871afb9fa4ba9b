/*
 * One row in a list of places to obtain a material. Refresh(levelInfo, materialInfo, index) fills
 * the material and level labels and works out whether the level is locked, then calls the
 * parameterless Refresh, which redraws the attempts left and the stars from the level's save.
 * OnClick uses the stored lock flag and cached save to either show a notice or open
 * LevelDetailPanel over QuickGetPanel. OnChoose forwards this row's index to
 * QuickGetPanel.ChooseLevel.
 */
using UnityEngine;
using DG.Tweening;
using FairyGUI;

public class MaterialLevel : GPanelBase
{
    private LevelInfo levelInfo;
    private LevelSave levelSave;
    private int index;
    private bool isLock;
    public override void Init(GComponent c)
    {
        base.Init(c);
    }
    public void Refresh(LevelInfo levelInfo, MaterialInfo materialInfo, int index)
    {
        this.index = index;
        this.levelInfo = levelInfo;
        this.levelSave = GameManager.savedata.GetLevelSave(levelInfo.id);
        MapSceneInfo mapInfo = GameManager.localdata.GetMapSceneInfo(levelInfo.mapID);
        // When the level's map record is not found, the row's widgets keep their previous contents
        // and the parameterless Refresh is not called.
        if (mapInfo == null)
        {
            Debug.Log("小明，表里level没有全用在map里。");
            return;
        }
        //icon
        gcom.GetChild("item").icon = "ui://Lib/" + materialInfo.icon;
        gcom.GetChild("item").asCom.GetController("quality").selectedIndex = (int)materialInfo.quality;
        //quality
        SetControllerState("quality", (int)materialInfo.quality);
        //name
        gcom.GetChild("materialName").text = materialInfo.name;
        //mapText
        gcom.GetChild("mapText").text = "第" + GameManager.GetInstance().GetNumText(mapInfo.id) + "章";
        //levelText
        gcom.GetChild("levelText").text = levelInfo.name;
        // Level 1 is always open. Any other level opens only when the level whose id is one lower
        // has at least one star; for example, level 7 opens once level 6 has star 1 or more.
        if (levelInfo.id == 1 || GameManager.savedata.GetLevelSave(levelInfo.id - 1).star > 0)
        {
            isLock = false;
            SetControllerState("lock", 0);
        }
        else
        {
            isLock = true;
            SetControllerState("lock", 1);
        }

        Refresh();
    }
    /// <summary>
    /// Reloads the save on each call, so attempts used elsewhere show up without refilling the
    /// whole row. It needs levelInfo, which the other Refresh sets first.
    /// </summary>
    public void Refresh()
    {
        levelSave = GameManager.savedata.GetLevelSave(levelInfo.id);
        // Attempts left are MaxLevelChallengeTimes minus challengeTimes. At zero or below, a red 0
        // is shown instead of a negative number; with a maximum of 3 and 4 used, the text reads
        // 0/3.
        if (GameManager.GetInstance().MaxLevelChallengeTimes - levelSave.challengeTimes <= 0)
        {
            gcom.GetChild("challengeTimes").text = "剩余次数：[color=#FF0000]0[/color]/" + GameManager.GetInstance().MaxLevelChallengeTimes;
        }
        else
        {
            gcom.GetChild("challengeTimes").text = "剩余次数：" + (GameManager.GetInstance().MaxLevelChallengeTimes - levelSave.challengeTimes) + "/" + GameManager.GetInstance().MaxLevelChallengeTimes;
        }
        //star
        gcom.GetChild("star").asCom.GetController("c1").selectedIndex = levelSave.star;
    }
    public void OnClick()
    {
        if (isLock)
        {
            NoticePanel.GetInstance().Refresh("关卡未解锁！", false);
        }
        else if (GameManager.GetInstance().MaxLevelChallengeTimes <= levelSave.challengeTimes)
        {
            NoticePanel.GetInstance().Refresh("今日挑战次数已用完！", false);
        }
        else
        {
            // The quick-get list is hidden while the detail panel is open, and this row's index is
            // recorded in backIndex.
            QuickGetPanel.GetInstance().gcom.visible = false;
            LevelDetailPanel.GetInstance().Refresh(levelInfo, levelSave,OpenType.QuickGet);
            QuickGetPanel.GetInstance().backIndex = index;
        }
    }
    public void OnChoose()
    {
        QuickGetPanel.GetInstance().ChooseLevel(index);
    }
}

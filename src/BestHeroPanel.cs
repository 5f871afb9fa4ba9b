/*
 * Post-battle screen for the top damage hero on the player's side, with a detail button and a back
 * button. Open reads BattleManager's DPS hero list. If the list is empty, key control moves to
 * TestPanel and nothing is shown. Otherwise Open takes the first SELF hero, sets the title and
 * quality controller, and puts an idle skeleton animation into the Icon graph. BackBtn hides the
 * panel, ends the battle and unloads the scene, then shows MainMenu from the unload callback.
 */
using FairyGUI;
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.Events;

public class BestHeroPanel : GPanelBase
{
    private MonoComponent mono;
    private ControlUITVG control;
    private static BestHeroPanel _instance;
    private static UnityAction nd;

    public BestHeroPanel()
    {

    }

    public static BestHeroPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new BestHeroPanel();
        }
        return _instance;
    }

    public override void Init(GComponent c)
    {
        base.Init(c);

        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();

        GObject backBtn = c.GetChild("BackBtn");
        backBtn.onClick.Add(BackBtn);
        GObject detailBtn = c.GetChild("DetailBtn");
        detailBtn.onClick.Add(DetailBtn);

        List<TVBtnG> btns = new List<TVBtnG>();
        btns.Add(UIManager.GetInstance().AddTvBtnG(detailBtn));
        btns.Add(UIManager.GetInstance().AddTvBtnG(backBtn));

        control.isGetOldBut = true;
        control.refreshButtonsTable(btns, btns.Count, btns.Count, 1, 1, 0);

        mono = c.displayObject.gameObject.AddComponent<MonoComponent>();
    }

    private void BackBtn()
    {
        // Show(false) disposes the panel and removes the battlewin package before the battle ends
        // and the scene unloads.
        Show(false);
        BattleManager.GetInstance().EndBattle();
        LoadingPanel.GetInstance().UnloadScene(() =>
        {
            MainMenu.GetInstance().Show(true);
        });
    }

    public void DetailBtn()
    {
        BattleDetailPanel.GetInstance().Show(true);
    }

    public void Open()
    {
        List<Hero> heros = BattleManager.GetInstance().GetDpsHeroList();
        if(heros.Count == 0)
        {
            Debug.Log("测试动效播放完，操控转到测试面板");
            UIControlG.GetInstance().changeUIImmediatly(TestPanel.GetInstance().transform.gameObject);
            return;
        }

        Show(true);

        HeroInfo info = null;
        // The first hero in the list order whose teamtype is SELF is the one shown; enemy heroes
        // are skipped even if they come first.
        for (int i = 0; i < heros.Count;i++ )
        {
            if(heros[i].teamtype == TeamType.SELF )
            {
                info = heros[i].info;
                break;
            }
        }

        gcom.GetChild("title").text = info.name;
        SetControllerState("c1", (int)info.quality);

        // The hero prefab is loaded from "sgry/hero0" plus the hero id. Its "skeleton" child is
        // scaled by 100 to suit UI units and set to loop "idle".
        GameObject p0_guanyu = UnityEngine.Object.Instantiate(Resources.Load("sgry/hero0" + info.id)) as GameObject;
        SkeletonAnimation skeletonAnimation = p0_guanyu.transform.FindChild("skeleton").GetComponent<SkeletonAnimation>();
        skeletonAnimation.transform.localScale = new Vector3(100, 100, 100);
        skeletonAnimation.state.SetAnimation(0, "idle", true);
        GoWrapper skeletonGraphic = new GoWrapper(skeletonAnimation.gameObject);
        gcom.GetChild("Icon").asGraph.SetNativeObject(skeletonGraphic);

        // GoWrapper puts the skeleton GameObject under the UI, so only the leftover prefab root is
        // destroyed here.
        UnityEngine.Object.Destroy(p0_guanyu);

        // A sound value of "0" means the hero has no voice clip.
        if (!info.sound.Equals("0"))
        {
            AudioManager.GetInstance().PlaySound("sgry/sound/hero/" + info.sound);
        }
    }

    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            UIPackage.AddPackage("ui/battlewin");
            GComponent gcom_ = UIPackage.CreateObject("battlewin", "BestHeroPanel").asCom;
            GRoot.inst.AddChild(gcom_);

            Init(gcom_);

            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
        }
        base.Show(b);

        if (b)
        {
            UIControlG.GetInstance().changeUIImmediatly(transform.gameObject);
        }
        else
        {
            // The battlewin package is shared with AIWinPanel, which is already hidden by the time
            // this panel opens.
            UIPackage.RemovePackage("ui/battlewin");
            Dispose();
        }
    }
}

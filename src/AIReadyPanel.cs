/*
 * Shows a pre-battle lineup screen that compares the player's team with a chosen AI opponent, then
 * counts down and starts the battle. ChooseEnemyPanel calls Refresh with an AiInfo, which stores
 * it, shows the panel (built from the "arena" package when no view exists) and fills nine player
 * slots and nine enemy slots. The openAct delegate set in Show switches controller c1 and starts
 * the StartBattle coroutine on the MonoComponent added in Init. When the countdown ends, the
 * coroutine hides the panel, which disposes it and closes ArenaPanel, and passes the stored info
 * to BattleManager.
 */
using FairyGUI;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AIReadyPanel : GPanelBase
{
    /// <summary>
    /// Singleton that GetInstance creates on first use and then keeps; Show rebuilds the view
    /// whenever gcom or transform is null, so the same object can be shown again after Dispose.
    /// </summary>
    private static AIReadyPanel _instance;
    private Coroutine timer;
    private MonoComponent mono;
    /// <summary>
    /// Opponent from the latest Refresh call; StartBattle reads it only after the countdown, so it
    /// must not be replaced mid-countdown.
    /// </summary>
    private AiInfo info;

    public AIReadyPanel()
    {

    }

    public static AIReadyPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new AIReadyPanel();
        }
        return _instance;
    }

    public override void Init(GComponent c)
    {
        base.Init(c);
        c.displayObject.gameObject.AddComponent<ControlUITVG>();

        gcom.fairyBatching = true;

        // StartBattle runs on this MonoComponent, so the panel's GameObject must exist before
        // openAct starts the coroutine.
        mono = c.displayObject.gameObject.AddComponent<MonoComponent>();
    }

    private void SetTimer(int time)
    {
        AudioManager.GetInstance().PlaySound("timeover");
        // The number is wrapped in a UBB color tag with two colors, and the tick sound plays once
        // per displayed number.
        gcom.GetChild("timer").asTextField.text = "[color=#FFFFFF,#FFD500]" + time + "[/color]"; ;
    }

    private IEnumerator StartBattle()
    {
        // Displays 5, 4, 3, 2, 1 and exits when time reaches 0; each step waits 50 fixed updates,
        // which is one second per step at Unity's default 0.02 s fixed timestep, so about five
        // seconds in all.
        int time = 5;
        while (time > 0)
        {
            SetTimer(time);
            time--;

            int i = 0;
            while (i < 50)
            {
                yield return new WaitForFixedUpdate();
                i++;
            }
        }

        // Show(false) disposes this panel and closes ArenaPanel before the battle starts, so no
        // arena UI stays behind.
        Show(false);
        BattleManager.GetInstance().StartBattle(info);
    }

    public void Refresh(AiInfo info)
    {
        this.info = info;
        Show(true);

        // headPos maps display slot i to a 1-based team position: slot 1 shows teamlist[3] and
        // slot 2 shows teamlist[0]. battlePos does the same for enemy slots: slot 1 shows
        // teamlist[0] and slot 2 shows teamlist[3].
        int[] headPos = new int[] { 4, 1, 5, 2, 6, 3 };
        int[] battlePos = new int[] { 1, 4, 2, 5, 3, 6 };

        for (int i = 1; i <= 6; i++)
        {
            int id = GameManager.savedata.account.teamlist[headPos[i - 1] - 1];
            // An id of 0 marks an empty team position; controller c1 index 1 switches the slot
            // widget to its empty look.
            if (id != 0)
            {
                gcom.GetChild("play0" + i).asCom.text = "LV." + GameManager.savedata.GetHeroSave(id).lv;
                gcom.GetChild("play0" + i).asCom.GetChild("icon").icon = "ui://Lib/" + GameManager.localdata.GetHeroInfo(id).icon;
                gcom.GetChild("play0" + i).asCom.GetController("star").selectedIndex = GameManager.savedata.GetHeroSave(id).star;
                gcom.GetChild("play0" + i).asCom.GetController("quality").selectedIndex = (int)GameManager.localdata.GetHeroInfo(id).quality;
            }
            else
            {
                gcom.GetChild("play0" + i).asCom.GetController("c1").selectedIndex = 1;
            }
        }

        // i runs from 6 to 8, so the widgets are play07 to play09 and the special hero saves are
        // indices 1 to 3. A slot is filled only when its save exists and its on flag is set.
        for (int i = 6; i < 9; i++)
        {
            SpecialHeroSave specialherosave = GameManager.savedata.GetSpecialHeroSave(i - 5);
            if (specialherosave != null && specialherosave.on)
            {
                int id = GameManager.GetInstance().GetSpecialHeroID(specialherosave.step);

                gcom.GetChild("play0" + (i + 1)).asCom.text = "LV." + specialherosave.lv;
                // Unlike the regular slots, the special slots put the icon on the component itself
                // rather than on an "icon" child, and they set no star controller.
                gcom.GetChild("play0" + (i + 1)).asCom.icon = "ui://Lib/" + GameManager.localdata.GetHeroInfo(id).icon;
                gcom.GetChild("play0" + (i + 1)).asCom.GetController("quality").selectedIndex = (int)GameManager.localdata.GetHeroInfo(id).quality;
            }
            else
            {
                gcom.GetChild("play0" + (i + 1)).asCom.GetController("c1").selectedIndex = 1;
            }
        }

        for (int i = 1; i <= 6; i++)
        {
            int id = info.teamlist[battlePos[i - 1] - 1].id;
            if (id != 0)
            {
                gcom.GetChild("enemy0" + i).asCom.text = "LV." + info.teamlist[battlePos[i - 1] - 1].lv;
                // The "-2" variant of the icon is tried first; UIPackage.GetItemByURL returns null
                // when that item is missing, and the slot then falls back to the base icon. The
                // icon child is mirrored with scale (-1, 1) in both cases.
                string icontemp = "ui://Lib/" + GameManager.localdata.GetHeroInfo(id).icon + "-2";
                gcom.GetChild("enemy0" + i).asCom.GetChild("icon").scale = new Vector2(-1, 1);
                if (UIPackage.GetItemByURL(icontemp) != null)
                {
                    gcom.GetChild("enemy0" + i).asCom.GetChild("icon").asLoader.url = icontemp;
                }
                else
                {
                    gcom.GetChild("enemy0" + i).asCom.GetChild("icon").asLoader.url = "ui://Lib/" + GameManager.localdata.GetHeroInfo(id).icon;
                }
                gcom.GetChild("enemy0" + i).asCom.GetController("star").selectedIndex = info.teamlist[battlePos[i - 1] - 1].star;
                gcom.GetChild("enemy0" + i).asCom.GetController("quality").selectedIndex = (int)GameManager.localdata.GetHeroInfo(id).quality;
            }
            else
            {
                gcom.GetChild("enemy0" + i).asCom.GetController("c1").selectedIndex = 1;
            }
        }

        for (int i = 6; i < 9; i++)
        {
            // The enemy's special hero entry keeps its step in the star field; a step of 0 or less
            // leaves the slot in its empty state.
            int step = info.specialherolist[i - 6].star;
            if (step > 0)
            {
                int id = GameManager.GetInstance().GetSpecialHeroID(step);
                int lv = info.specialherolist[i - 6].lv;
                gcom.GetChild("enemy0" + (i + 1)).asCom.GetChild("icon").scale = new Vector2(-1, 1);
                gcom.GetChild("enemy0" + (i + 1)).asCom.text = "LV." + lv;
                // Steps 1 to 3 take the icon and quality from hero ids 1001 to 1003. Any other
                // positive step still gets the level text and the mirrored icon but no icon or
                // quality.
                switch (step)
                {
                    case 1:
                        gcom.GetChild("enemy0" + (i + 1)).asCom.icon = "ui://Lib/" + GameManager.localdata.GetHeroInfo(1001).icon;
                        gcom.GetChild("enemy0" + (i + 1)).asCom.GetController("quality").selectedIndex = (int)GameManager.localdata.GetHeroInfo(1001).quality;
                        break;
                    case 2:
                        gcom.GetChild("enemy0" + (i + 1)).asCom.icon = "ui://Lib/" + GameManager.localdata.GetHeroInfo(1002).icon;
                        gcom.GetChild("enemy0" + (i + 1)).asCom.GetController("quality").selectedIndex = (int)GameManager.localdata.GetHeroInfo(1002).quality;
                        break;
                    case 3:
                        gcom.GetChild("enemy0" + (i + 1)).asCom.icon = "ui://Lib/" + GameManager.localdata.GetHeroInfo(1003).icon;
                        gcom.GetChild("enemy0" + (i + 1)).asCom.GetController("quality").selectedIndex = (int)GameManager.localdata.GetHeroInfo(1003).quality;
                        break;
                }
            }
            else
            {
                gcom.GetChild("enemy0" + (i + 1)).asCom.GetController("c1").selectedIndex = 1;
            }
        }
    }
    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            //初始化panel
            GComponent gcom_ = UIPackage.CreateObject("arena", "AIReadyPanel").asCom;
            GRoot.inst.AddChild(gcom_);
            Init(gcom_);

            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
            openAct = delegate ()
            {
                SetControllerState("c1", 1);
                mono.StartCoroutine(StartBattle());
            };

            // Batching is on, and the open transition moves children, so batching is invalidated
            // every frame to keep the animated children drawn correctly.
            gcom.GetTransition("open").invalidateBatchingEveryFrame = true;
        }

        base.Show(b);

        if (b)
        {
            // The arena hub is only hidden here; the close branch below closes it after this panel
            // is disposed.
            ArenaPanel.GetInstance().gcom.visible = false;
            UIControlG.GetInstance().addUI(transform.gameObject);
        }
        else
        {
            UIControlG.GetInstance().closeUI(transform.gameObject);
            Dispose();

            ArenaPanel.GetInstance().Close();
        }
    }
}

/*
 * Shows and runs the upgrade screen for one fixed-equipment slot of a hero: levels go up to 50,
 * and at each multiple of ten a step (star) upgrade paid in materials must come before further
 * levels. Refresh(equip, hero, index) stores the slot and opens the panel, and Refresh(bool)
 * redraws it from the save lists fixedequiplvlist and fixedequipsteplist. OnClick and SuperLevelUp
 * write the upgrade to the save data, then start BuyOK, which chains the transitions into
 * WaitAddNumAni and finally AniOver. AniOver restores input and redraws. The field addtionInfo
 * keeps the pre-upgrade bonus until WaitAddNumAni replaces it, so the gain can be animated.
 */
using FairyGUI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FixedEquipPanel : GPanelBase
{
    /// <summary>
    /// Single shared instance, created on first GetInstance call.
    /// </summary>
    private static FixedEquipPanel _instance;

    private FixedEquip equipInfo;
    private HeroSave herosave;
    /// <summary>
    /// Zero-based slot position in the hero's level and step lists, while the save-data calls
    /// receive index + 1.
    /// </summary>
    private int index;
    private RewardItem materialIcon;

    /// <summary>
    /// Arrow image inserted between the current and the next value when a preview is shown.
    /// </summary>
    private string picRight = "  <img src='ui://Lib/UI_wjxq_fx1' width=24 height=20 /> ";
    public GObject button;
    public GObject buttonSuper;
    private MonoComponent mono;

    private AddtionInfo addtionInfo;
    private AddtionInfo nextInfo;
    private GTextField addNum;
    private GTextField addNumGreen;

    /// <summary>
    /// Remote or key navigation controller for this panel; nowBtn is the focused button and decides
    /// which preview is drawn.
    /// </summary>
    private ControlUITVG control;

    /// <summary>
    /// Cost and number of levels for the super upgrade, cached by SuperButtonOnchoose(true) and
    /// reused when it is called with false.
    /// </summary>
    private int superPrice;
    private int superUplevel;

    public FixedEquipPanel() : base()
    {
    }

    public static FixedEquipPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new FixedEquipPanel();
        }
        return _instance;
    }

    public override void Init(GComponent c)
    {
        base.Init(c);
        addNum = gcom.GetChild("AddNum").asTextField;
        addNumGreen = gcom.GetChild("AddNumGreen").asTextField;

        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        GObject backbtn = c.GetChild("CloseBtn");
        backbtn.onClick.Add(Close);
        control.backBtn = UIManager.GetInstance().AddTvBtnG(backbtn);
        List<TVBtnG> btns = new List<TVBtnG>();

        // The material icon is registered as a navigable button along with the two upgrade
        // buttons, so focus can move across all of them.
        btns.Add(UIManager.GetInstance().AddTvBtnG(gcom.GetChild("materialIcon").asCom));
        btns.Add(UIManager.GetInstance().AddTvBtnG(gcom.GetChild("materialIcon").asCom));
        button = gcom.GetChild("button").asCom;
        button.onClick.Add(OnClick);
        btns.Add(UIManager.GetInstance().AddTvBtnG(button));

        buttonSuper = gcom.GetChild("buttonSuper").asCom;
        buttonSuper.onClick.Add(SuperLevelUp);
        btns.Add(UIManager.GetInstance().AddTvBtnG(buttonSuper));

        // Moving focus onto either upgrade button redraws the preview for that kind of upgrade.
        UIManager.GetInstance().AddTvBtnG(button).tvonchoose = () =>
        {
            OneButtonOnchoose(true);
        };
        UIManager.GetInstance().AddTvBtnG(buttonSuper).tvonchoose = () =>
        {
            SuperButtonOnchoose(true);
        };

        control.refreshButtonsTable(btns, btns.Count, 2, 1, 0, 1);

        materialIcon = new RewardItem();
        materialIcon.Init(gcom.GetChild("materialIcon").asCom);
        mono = transform.gameObject.AddComponent<MonoComponent>();
        AccountUI accountUI = new AccountUI();
        accountUI.Init(gcom.GetChild("account").asCom);
        UIManager.GetInstance().accountlist.Add(accountUI);
        // Runs when the player returns from a panel opened here, such as QuickGetPanel after the
        // panel hid itself. It shows the panel again, refreshes the hero screen and redraws the
        // preview for whichever button is focused.
        control.onPanelBack = () =>
        {
            gcom.visible = true;
            HeroPanel.GetInstance().RefreshFixedEquip(true);
            // Tells which button has focus by comparing nowBtn with the wrapper AddTvBtnG gives
            // for buttonSuper. The same test appears in Refresh.
            if (control.nowBtn == UIManager.GetInstance().AddTvBtnG(buttonSuper))
            {
                SuperButtonOnchoose(true);
            }
            else
            {
                OneButtonOnchoose(true);
            }
        };
    }

    /// <summary>
    /// Must be called before any other refresh, because every other method reads equipInfo,
    /// herosave and index.
    /// </summary>
    public void Refresh(FixedEquip equipInfo, HeroSave herosave, int index)
    {
        this.equipInfo = equipInfo;
        this.herosave = herosave;
        this.index = index;

        addtionInfo = GameManager.GetInstance().GetFixedEquipAddition(equipInfo, herosave.fixedequiplvlist[index], herosave.fixedequipsteplist[index]);

        Show(true);
        Refresh();
        control.nowBtn.ChooseNow(true, false);
    }

    /// <summary>
    /// Called when transition t0 ends. It undoes what BuyOK switched off (volume, key input, touch)
    /// and then does a full redraw.
    /// </summary>
    private void AniOver()
    {
        AudioManager.GetInstance().SetVolume((float)0.7);
        UIControlG.CanResponseKeyControlUITV = true;
        control.StopReceivingTouch = false;
        Refresh();
        if (!Guide03.GetInstance().guideOver)
        {
            Guide03.GetInstance().Show(true);
        }
    }

    /// <summary>
    /// Preview for a one-level upgrade: compares the level's price with the coins held and shows
    /// level lv → lv+1. Nothing is drawn at level 50.
    /// </summary>
    private void OneButtonOnchoose(bool showNext)
    {
        if (herosave.fixedequiplvlist[index] < 50)
        {
            int price = GameManager.localdata.GetFixedEquipPrice(herosave.fixedequiplvlist[index], herosave.GetInfo().quality);
            RefreshNum(price <= GameManager.savedata.account.coin, price, herosave.fixedequiplvlist[index], herosave.fixedequiplvlist[index] + 1, herosave.fixedequipsteplist[index], showNext);
        }
    }

    private void SuperButtonOnchoose(bool showNext)
    {
        if (herosave.fixedequiplvlist[index] < 50)
        {
            FixedEquipUpData fixedEquipUpData = GameManager.GetInstance().GetFixedEquipAddLevel(herosave.fixedequiplvlist[index], herosave.GetInfo().quality);
            if (showNext)
            {
                // Levels needed to reach the next multiple of ten. For example, lv 23 gives 20 +
                // 10 − 23 = 7, which takes it to 30. At lv 20 the result is the full 10.
                superUplevel = herosave.fixedequiplvlist[index] / 10 * 10 + 10 - herosave.fixedequiplvlist[index];
                superPrice = fixedEquipUpData.toMaxCoin;
            }
            RefreshNum(superPrice <= GameManager.savedata.account.coin, superPrice, herosave.fixedequiplvlist[index], superUplevel + herosave.fixedequiplvlist[index], herosave.fixedequipsteplist[index], showNext);
        }
    }

    /// <summary>
    /// Draws the level line and the bonus line, and fills the price only when the level would
    /// change. When showNext is set at a step point (lv a multiple of ten with lv/10 + 1 &gt;
    /// step), the preview shows the same level at the next step instead. For example, lv 10 with
    /// step 1 gives 2 &gt; 1, so this is a step point, while lv 10 with step 2 does not qualify.
    /// </summary>
    private void RefreshNum(bool moneyEnough, int price, int oldLv, int newLv, int newStep, bool showNext)
    {
        if (showNext && herosave.fixedequiplvlist[index] % 10 == 0 && herosave.fixedequiplvlist[index] / 10 + 1 > herosave.fixedequipsteplist[index])
        {
            newLv = oldLv;
            nextInfo = GameManager.GetInstance().GetFixedEquipAddition(equipInfo, herosave.fixedequiplvlist[index], herosave.fixedequipsteplist[index] + 1);
        }
        else
        {
            nextInfo = GameManager.GetInstance().GetFixedEquipAddition(equipInfo, newLv, newStep);
        }

        if (oldLv != newLv)
        {
            if (!moneyEnough)
            {
                // Not enough coins shows the price in red.
                gcom.GetChild("priceText").text = "[color=#FF0000]" + price + "[/color]";
            }
            else if (gcom.GetChild("priceText").text != "免费" || GameManager.savedata.account.guide[0] > 3)
            {
                gcom.GetChild("priceText").text = price + "";
            }
        }
        gcom.GetChild("LvText").text = "等级：" + oldLv + (showNext ? picRight + "[color=#06B813]" + newLv + "[/color]" : "");
        addNum.text = "" + addtionInfo.addvalue + (showNext ? picRight + "[color=#06B813]" + nextInfo.addvalue + "[/color]" : "");
        RefreshPosition();
    }

    /// <summary>
    /// Uses the position child as a measure for the whole line (description plus number). AddText
    /// is placed half that width to the left, and addNum is placed right after AddText, which keeps
    /// the pair centred.
    /// </summary>
    private void RefreshPosition()
    {
        gcom.GetChild("position").text = gcom.GetChild("AddText").text + addNum.text;
        gcom.GetChild("AddText").position = gcom.GetChild("position").position - new Vector3(gcom.GetChild("position").width / 2, 0f, 0f);
        addNum.position = gcom.GetChild("AddText").position + new Vector3(gcom.GetChild("AddText").width + addNum.width / 2, 0f, 0f);
    }

    /// <summary>
    /// With refreshController false, the bonus, icon, title and c1 state are left untouched, and
    /// addtionInfo keeps its old value. The upgrade handlers call it that way just before writing
    /// the save, so the screen keeps showing pre-upgrade numbers until the animation.
    /// </summary>
    public new void Refresh(bool refreshController = true)
    {
        UIManager.GetInstance().RefreshAccount();

        if (refreshController)
        {
            addtionInfo = GameManager.GetInstance().GetFixedEquipAddition(equipInfo, herosave.fixedequiplvlist[index], herosave.fixedequipsteplist[index]);

            if (control.nowBtn == UIManager.GetInstance().AddTvBtnG(buttonSuper))
            {
                SuperButtonOnchoose(true);
            }
            else
            {
                OneButtonOnchoose(true);
            }

            // Icon, name and controller lists are indexed by step − 1 for the current step, so
            // step is expected to start at 1.
            SetControllerState("c1", herosave.fixedequipsteplist[index] - 1);
            gcom.GetChild("AddText").text = addtionInfo.GetEquipDes();
            gcom.GetChild("icon").icon = "ui://Lib/" + equipInfo.icon[herosave.fixedequipsteplist[index] - 1];
            gcom.GetChild("icon").asCom.GetController("quality").selectedIndex = herosave.fixedequipsteplist[index];
            gcom.GetChild("title").text = equipInfo.name[herosave.fixedequipsteplist[index] - 1];
            RefreshPosition();
        }

        // c2 selects the layout: 0 for normal levelling, 1 for maximum level, 2 for a step
        // upgrade, 3 while the upgrade animation plays, and 4 during the guide.
        if (herosave.fixedequiplvlist[index] == 50)
        {
            if (refreshController)
            {
                SetControllerState("c2", 1);
                control.ChangeChooseBtn(3);
                RefreshNum(false, 0, 50, 50, herosave.fixedequipsteplist[index], false);
            }
        }
        else if (herosave.fixedequiplvlist[index] % 10 == 0 && herosave.fixedequiplvlist[index] / 10 + 1 > herosave.fixedequipsteplist[index])
        {
            if (refreshController)
            {
                SetControllerState("c2", 2);
                control.ChangeChooseBtn(3);
                gcom.GetChild("titleRight").text = equipInfo.name[herosave.fixedequipsteplist[index]];
                SetControllerState("c3", herosave.fixedequipsteplist[index]);
                gcom.GetChild("iconRight").icon = "ui://Lib/" + equipInfo.icon[herosave.fixedequipsteplist[index]];
                gcom.GetChild("iconRight").asCom.GetController("quality").selectedIndex = herosave.fixedequipsteplist[index] + 1;

                // The material for the step upgrade is taken at index step − 1. The held count
                // turns green once it reaches the required amount.
                int materialId = equipInfo.materialID[herosave.fixedequipsteplist[index] - 1];

                int count = 0;
                if (GameManager.savedata.GetMaterialSave(materialId) != null)
                {
                    count = GameManager.savedata.GetMaterialSave(materialId).count;
                }

                string color = "[color=#FF0000]";
                if (count >= equipInfo.materialCount[herosave.fixedequipsteplist[index] - 1])
                {
                    color = "[color=#06B813]";
                }
                gcom.GetChild("priceText").text = color + count + "[/color]/" + equipInfo.materialCount[herosave.fixedequipsteplist[index] - 1];
                Reward reward = new Reward(RewardType.Material, materialId, 1);
                materialIcon.Refresh(reward, 2);
            }
            else
            {
                // Redraw without preview, used just before a step upgrade is saved; the level and
                // bonus are still the old ones.
                gcom.GetChild("LvText").text = "等级：" + herosave.fixedequiplvlist[index];
                addNum.text = "" + addtionInfo.addvalue;
                RefreshPosition();
            }
        }
        else
        {
            if (refreshController)
            {
                SetControllerState("c2", 0);
                control.ChangeChooseBtn(3);
            }
            else
            {
                // Normal levelling without preview redraws through the focused button's method.
                // Super mode reuses the cached superPrice and superUplevel.
                if (control.nowBtn == UIManager.GetInstance().AddTvBtnG(buttonSuper))
                {
                    SuperButtonOnchoose(false);
                }
                else
                {
                    OneButtonOnchoose(false);
                }
            }

            if (!Guide03.GetInstance().guideOver)
            {
                SetControllerState("c2", 4);
            }
        }
    }

    /// <summary>
    /// Blocks touch and key input and lowers the volume for the duration of the animation. After
    /// three end-of-frame waits, it plays t2 and, once t2 ends, the level-up (t3) or step-up (t4)
    /// effect.
    /// </summary>
    private IEnumerator BuyOK(bool isLevel = true)
    {
        control.StopReceivingTouch = true;
        UIControlG.CanResponseKeyControlUITV = false;
        AudioManager.GetInstance().SetVolume((float)0.3);
        {
            for (int i = 0; i < 3; i++)
            {
                yield return new WaitForEndOfFrame();
            }
        }


        if (isLevel)
        {
            gcom.GetTransition("t2").Play(() =>
            {
                gcom.GetTransition("t3").Play();
                GameObject target = UnityEngine.Object.Instantiate(Resources.Load("sgry/fx/ui/YellowLightJump")) as GameObject;
                // Disposes any effect left from an earlier upgrade before placing the new one in
                // the fx graph.
                if (gcom.GetChild("fx").displayObject != null)
                {
                    gcom.GetChild("fx").displayObject.Dispose();
                }
                GoWrapper targetWrapper = new GoWrapper(target);
                gcom.GetChild("fx").asGraph.SetNativeObject(targetWrapper);
                gcom.GetChild("fx").visible = true;
                // By now the save already holds the new level, because the handler wrote it before
                // starting this coroutine.
                gcom.GetChild("LvText").text = "等级：" + herosave.fixedequiplvlist[index];
                mono.StartCoroutine(WaitAddNumAni((float)0.6));
            });
        }
        else
        {
            gcom.GetTransition("t2").Play(() =>
            {
                gcom.GetTransition("t4").Play();
                GameObject target = UnityEngine.Object.Instantiate(Resources.Load("sgry/fx/ui/BeamUpCloudYellow")) as GameObject;
                GoWrapper targetWrapper = new GoWrapper(target);
                if (gcom.GetChild("fx").displayObject != null)
                {
                    gcom.GetChild("fx").displayObject.Dispose();
                }
                gcom.GetChild("fx").asGraph.SetNativeObject(targetWrapper);
                gcom.GetChild("fx").visible = true;
                AudioManager.GetInstance().PlaySound("ui/clear2");
                gcom.GetChild("LvText").text = "等级：" + herosave.fixedequiplvlist[index];
                mono.StartCoroutine(WaitAddNumAni((float)0.6));
            });
        }
    }

    /// <summary>
    /// Shows the new step's icon and title, then waits (int)(0.6 / 0.02) = 30, so 31 fixed updates,
    /// before t0 starts.
    /// </summary>
    private IEnumerator WaitAddNumAni(float time)
    {
        SetControllerState("c1", herosave.fixedequipsteplist[index] - 1);
        gcom.GetChild("icon").icon = "ui://Lib/" + equipInfo.icon[herosave.fixedequipsteplist[index] - 1];
        gcom.GetChild("icon").asCom.GetController("quality").selectedIndex = herosave.fixedequipsteplist[index];
        gcom.GetChild("title").text = equipInfo.name[herosave.fixedequipsteplist[index] - 1];

        int count = (int)(time / 0.02f);
        {
            for (int i = 0; i <= count; i++)
            {
                yield return new WaitForFixedUpdate();
            }
        }

        // AniOver runs when t0 ends, while the number animation below keeps going.
        gcom.GetTransition("t0").Play(AniOver);
        AddtionInfo addtionInfoNew = GameManager.GetInstance().GetFixedEquipAddition(equipInfo, herosave.fixedequiplvlist[index], herosave.fixedequipsteplist[index]);

        // Digit count of the gain plus one, used to place the green number. For example, a gain of
        // 35 gives (int)1.54 + 2 = 3.
        int weishu = (int)Mathf.Log10(addtionInfoNew.addvalue - addtionInfo.addvalue) + 2;
        addNumGreen.position = addNum.position + new Vector3((addNum.width + 8) / 2 * 1.4f + (weishu + 1) * 7, 0f, 0f);

        float num = 0.0f;
        // Counts up to the gain in ten steps of four fixed updates each. The extra 0.01 per step
        // stops truncation falling short: a gain of 35 gives steps of 3.51, ending at 35.1, which
        // shows "+35".
        float addNumTemp = 0.01f + (addtionInfoNew.addvalue - addtionInfo.addvalue) / 10f;
        // From here addtionInfo holds the new bonus, which later redraws use as the current value.
        addtionInfo = addtionInfoNew;
        RefreshPosition();
        {
            for (int i = 0; i < 10; i++)
            {
                num = num + addNumTemp;
                addNumGreen.text = "+" + (int)num;
                for (int j = 0; j < 4; j++)
                {
                    yield return new WaitForFixedUpdate();
                }
            }
        }

        // Rolling-number effect on the main value. weishu is the power of ten of the leading
        // digit, and tempNum keeps only that digit. For 347, weishu is 2 and tempNum is 300.
        weishu = (int)Mathf.Log10(addtionInfo.addvalue);
        int tempNum = (int)(((int)(addtionInfo.addvalue / Mathf.Pow(10, weishu))) * Mathf.Pow(10, weishu));
        bool desc = true;
        {
            // Six frames of random lower digits, each 1–9. The leading digit alternates between
            // one above the true digit (one below if it is 9) and the true digit. For 347 this
            // gives values like 4xy, then 3xy, and so on. The real value is written at the end.
            for (int i = 0; i < 6; i++)
            {
                int random = 0;
                for (int z = 0; z < weishu; z++)
                {
                    random += (int)(UnityEngine.Random.Range(1, 10) * Mathf.Pow(10, z));
                }
                if (desc)
                {
                    if (tempNum / Mathf.Pow(10, weishu) == 9)
                    {
                        random += tempNum - (int)Mathf.Pow(10, weishu);
                    }
                    else
                    {
                        random += tempNum + (int)Mathf.Pow(10, weishu);
                    }
                }
                else
                {
                    random += tempNum;
                }
                desc = !desc;
                addNum.text = "" + random;
                for (int j = 0; j < 5; j++)
                {
                    yield return new WaitForFixedUpdate();
                }
            }
        }
        addNum.text = "" + addtionInfo.addvalue;
    }

    /// <summary>
    /// Focuses the super button, then recalculates superUplevel and superPrice before the payment
    /// check, so the amount charged and the levels added match the preview.
    /// </summary>
    private void SuperLevelUp()
    {
        control.ChangeChooseBtn(UIManager.GetInstance().AddTvBtnG(buttonSuper));
        SuperButtonOnchoose(true);
        if (GameManager.GetInstance().IsMoneyEnough(1, superPrice, true))
        {
            SetControllerState("c2", 3);
            Refresh(false);
            // The display is frozen by Refresh(false) first, and only then are the levels and the
            // daily-task count saved. The animation then shows the change.
            GameManager.savedata.AddFixedEquipLv(herosave.id, index + 1, superUplevel);
            GameManager.savedata.dailytaskprogress.equipuplvtimes += superUplevel;
            GameManager.savedata.SaveDailyTaskProgress();
            mono.StartCoroutine(BuyOK());
            HeroPanel.GetInstance().FixedChangedRefresh();
        }
    }

    /// <summary>
    /// Does one of three things: at level 50 it only shows a notice; at a step point it spends
    /// materials on a step upgrade; otherwise it buys one level.
    /// </summary>
    public void OnClick()
    {
        if (herosave.fixedequiplvlist[index] == 50)
        {
            NoticePanel.GetInstance().Refresh("已升至满级！");
        }
        else if (herosave.fixedequiplvlist[index] % 10 == 0 && herosave.fixedequiplvlist[index] / 10 + 1 > herosave.fixedequipsteplist[index])
        {
            // If the materials cannot be spent, the panel hides itself and opens QuickGetPanel for
            // that material. onPanelBack brings the panel back afterwards.
            if (GameManager.savedata.UseMaterial(equipInfo.materialID[herosave.fixedequipsteplist[index] - 1], equipInfo.materialCount[herosave.fixedequipsteplist[index] - 1], false))
            {
                SetControllerState("c2", 3);
                Refresh(false);
                GameManager.savedata.AddFixedEquipStar(herosave.id, index + 1);
                mono.StartCoroutine(BuyOK(false));
                HeroPanel.GetInstance().FixedChangedRefresh();
            }
            else
            {
                gcom.visible = false;
                MainMenu.GetInstance().backtype = BackMainType.Equip;
                gcom.GetChild("fx").visible = false;
                QuickGetPanel.GetInstance().Refresh(GameManager.localdata.GetMaterialById(equipInfo.materialID[herosave.fixedequipsteplist[index] - 1]));
                UIManager.GetInstance().Notice("[color=#FF0000]材料不足！[/color]");
            }
        }
        else
        {
            control.ChangeChooseBtn(UIManager.GetInstance().AddTvBtnG(button));
            OneButtonOnchoose(true);

            // While the guide is not finished, IsMoneyEnough is never called, so the level-up goes
            // through regardless of coins.
            if (!Guide03.GetInstance().guideOver || GameManager.GetInstance().IsMoneyEnough(1, GameManager.localdata.GetFixedEquipPrice(herosave.fixedequiplvlist[index], herosave.GetInfo().quality), true))
            {
                GameManager.savedata.dailytaskprogress.equipuplvtimes++;
                GameManager.savedata.SaveDailyTaskProgress();
                SetControllerState("c2", 3);
                Refresh(false);
                GameManager.savedata.AddFixedEquipLv(herosave.id, index + 1, 1);
                mono.StartCoroutine(BuyOK());
                HeroPanel.GetInstance().FixedChangedRefresh();
            }
        }
    }

    /// <summary>
    /// Same material redirect as the failed step upgrade in OnClick, opened through QuickGetPanel's
    /// back-type entry.
    /// </summary>
    public void OpenByBackType()
    {
        gcom.visible = false;
        MainMenu.GetInstance().backtype = BackMainType.Equip;
        QuickGetPanel.GetInstance().Refresh(GameManager.localdata.GetMaterialById(equipInfo.materialID[herosave.fixedequipsteplist[index] - 1]));
        QuickGetPanel.GetInstance().OpenByBackType();
    }

    /// <summary>
    /// Builds the component from the "hero" package whenever gcom or transform is missing. Hiding
    /// calls Dispose, so a later Show goes through this check again.
    /// </summary>
    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            GComponent gComponent = UIPackage.CreateObject("hero", "FixedEquipPanel").asCom;
            GRoot.inst.AddChild(gComponent);
            Init(gComponent);
            this.gcom.fairyBatching = true;
            this.gcom.MakeFullScreen();
        }
        base.Show(b);
        if (b)
        {
            UIControlG.GetInstance().addUI(transform.gameObject);
        }
        else
        {
            UIControlG.GetInstance().closeUI(transform.gameObject);
            Dispose();
        }
    }
}

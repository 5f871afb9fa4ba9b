/*
 * One slot card on the training list, identified by posid 1 to 3. Refresh reads the slot's
 * TrainSave and picks a c1 page: 0 with the unlock price when there is no save, 1 when no hero is
 * assigned, 2 while counting down, and 3 once finished. FixedUpdate, driven by a MonoComponent,
 * keeps the countdown text, c1 and the redpoint marker in step with the clock. OnClick asks for
 * confirmation to unlock a slot with no save, lets the player choose a hero for an empty slot, and
 * otherwise opens TrainDetailPanel.
 */
using UnityEngine;
using System;
using FairyGUI;
using Spine;
using Spine.Unity;
using DG.Tweening;

public class TrainPosUI : GPanelBase
{
    public int posid;
    public TrainSave trainsave;
    private DateTime targettraintime;
    private HeroSave herosave;
    private float trainneedtime;
    private GTextField timeText;
    /// <summary>
    /// Read by TrainPanel.Init to build its navigation table.
    /// </summary>
    public TVBtnG tvbtn;
    public override void Init(GComponent c)
    {
        base.Init(c);
        GObject trainbtn = c.GetChild("n14");
        trainbtn.onClick.Add(OnClick);
        tvbtn = UIManager.GetInstance().AddTvBtnG(trainbtn);

        timeText = c.GetChild("time").asTextField;
        MonoComponent mono = c.displayObject.gameObject.AddComponent<MonoComponent>();
        mono.OnFixedUpdate = FixedUpdate;
    }
    void FixedUpdate()
    {
        if (trainsave != null)
        {
            if (trainsave.heroid > 0)
            {
                TimeSpan ts = targettraintime - DateTime.Now;
                if (ts.TotalSeconds <= 0)
                {
                    // Controllers are written only when the page differs, so the finished text is
                    // set just once.
                    if (GetControllerIndex("redpoint") == 0)
                    {
                        SetControllerState("redpoint", 1);
                    }

                    if (GetControllerIndex("c1") != 3)
                    {
                        SetControllerState("c1", 3);
                        timeText.text = "训练结束";
                    }
                }
                else
                {
                    SetControllerState("c1", 2);
                    SetControllerState("redpoint", 0);
                    // Same zero-padded HH:MM:SS format as TrainDetailPanel, with hours taken from
                    // TotalHours.
                    timeText.text = ((int)ts.TotalHours < 10 ? "0" + (int)ts.TotalHours : string.Empty + (int)ts.TotalHours) + ":" + (ts.Minutes < 10 ? "0" + ts.Minutes : string.Empty + ts.Minutes) + ":" + (ts.Seconds < 10 ? "0" + ts.Seconds : string.Empty + ts.Seconds);
                }
            }else if(GameManager.savedata.GetCanTrainHeroNum(false) > 0 && GameManager.savedata.account.guide[0] >= 4)
            {
                // An empty slot shows the marker while a hero can be trained and guide[0] has
                // reached 4.
                SetControllerState("redpoint",1);
            }else
            {
                SetControllerState("redpoint", 0);
            }
        }
        else
        {
        }
    }
    /// <summary>
    /// Must run after posid is set, because it loads the save for that slot.
    /// </summary>
    public void Refresh()
    {
        trainsave = GameManager.savedata.GetTrainSave(posid);
        if (trainsave != null)
        {
            if (trainsave.heroid > 0)
            {
                herosave = GameManager.savedata.GetHeroSave(trainsave.heroid);
                trainneedtime = GameManager.localdata.GetHeroUpdateTime(herosave.lv, trainsave.targetlv);
                targettraintime = DateTime.Parse(trainsave.traintime).AddMinutes(trainneedtime);
                // Page 3 is set first and replaced by page 2 when time remains; in that case the
                // countdown text is filled by the next FixedUpdate.
                SetControllerState("c1", 3);
                gcom.icon = "ui://Lib/" + herosave.GetInfo().icon;
                TimeSpan ts = targettraintime - DateTime.Now;
                if (ts.TotalSeconds <= 0)
                {
                    SetControllerState("c1", 3);
                    timeText.text = "训练结束";
                }
                else
                {
                    SetControllerState("c1", 2);
                }
                gcom.GetChild("heroName").text = herosave.GetInfo().name;
            }
            else
            {
                SetControllerState("c1", 1);
                if (GameManager.savedata.GetCanTrainHeroNum(false) > 0 && GameManager.savedata.account.guide[0] >= 4)
                {
                    SetControllerState("redpoint", 1);
                }
                else
                {
                    SetControllerState("redpoint", 0);
                }
            }
        }
        else
        {
            SetControllerState("c1", 0);
            // A slot with no save shows TrainPanel's unlock price.
            gcom.GetChild("diamond").text = TrainPanel.GetInstance().UnlockPrice() + string.Empty;
        }
    }
    public void OnClick()
    {
        if (trainsave != null)
        {
            // TrainPanel's onPanelBack callback makes both views visible again.
            MainMenu.GetInstance().gcom.visible = false;
            TrainPanel.GetInstance().gcom.visible = false;
            if (trainsave.heroid == 0)
            {
                // The callback receives the chosen hero's id and starts training in this slot.
                ChooseHeroPanel.GetInstance().RefreshByTrain((int heroid) =>
                {
                    herosave = GameManager.savedata.GetHeroSave(heroid);
                    int lv = herosave.lv;
                    // The number of levels to gain is random. Because the integer Random.Range
                    // excludes its upper bound, a hero below level 20 or at level 40 and above
                    // gains 4 or 5, and a hero from 20 to 39 gains 3 to 6.
                    int lvnum = 5;
                    if (herosave.lv < 20)
                    {
                        lvnum = UnityEngine.Random.Range(4, 6);

                    }
                    else if (herosave.lv < 40)
                    {
                        lvnum = UnityEngine.Random.Range(3, 7);
                    }
                    else
                    {
                        lvnum = UnityEngine.Random.Range(4, 6);

                    }
                    // Capped at HeroMaxLevel. With a maximum of 60 and a gain of 5, level 57 gives
                    // 60 - 57 = 3, which is not more than 5, so the target is 60; level 50 gives
                    // 55.
                    if (GameManager.GetInstance().HeroMaxLevel - herosave.lv > lvnum)
                    {
                        lv = herosave.lv + lvnum;
                    }
                    else
                    {
                        lv = GameManager.GetInstance().HeroMaxLevel;
                    }
                    // The order matters: save the training, redraw this card (which reloads
                    // trainsave), update the menu marker, then open the detail panel with the
                    // reloaded save.
                    GameManager.savedata.SetTrainHero(posid, herosave.id, lv);
                    Refresh();
                    TrainPanel.GetInstance().RefreshRedPoint();
                    TrainDetailPanel.GetInstance().Refresh(trainsave);
                    AudioManager.GetInstance().PlaySound("ui/z_jz_chuzheng");
                }, trainsave.id);
            }
            else
            {
                TrainDetailPanel.GetInstance().Refresh(trainsave);
            }
        }
        else
        {
            // The confirmation shows the price with a currency icon and passes Unlock as its
            // callback.
            NoticePanel.GetInstance().Refresh("是否使用 " + TrainPanel.GetInstance().UnlockPrice() + "<img src = 'ui://Lib/UI_zjm_ybb' width='40' height='40'/>解锁?", true, Unlock);
        }
    }
    public void Unlock()
    {
        // Slot 1 unlocks without calling IsMoneyEnough. The other slots require IsMoneyEnough(2,
        // price, true) to succeed.
        if (posid == 1 || GameManager.GetInstance().IsMoneyEnough(2, TrainPanel.GetInstance().UnlockPrice(), true))
        {
            GameManager.savedata.AddTrainSave(posid);
            AudioManager.GetInstance().PlaySound("play_magic_cast4");
            NoticePanel.GetInstance().Refresh("解锁成功！", false);
            Refresh();
        }
    }
    /// <summary>
    /// Ends any running training before deleting the slot's save; Refresh then shows page 0.
    /// </summary>
    public void Lock()
    {
        if (trainsave != null)
        {
            GameManager.savedata.SetTrainOver(trainsave.id);
        }
        GameManager.savedata.DeleteTrainSave(posid);
        Refresh();
    }
}

/*
 * Runs the in-battle HUD as a lazily created singleton. The first Show builds the FairyGUI
 * component and calls Init, which wires the buttons, one SkillBtn per team hero and the TV-style
 * directional navigation. A MonoComponent forwards Unity's per-frame update into Update, which
 * refreshes every SkillBtn and, in guide battles only, runs the hold-to-skip button. Battle code
 * calls the public methods to spawn short-lived popups (damage numbers, status and attribute tags,
 * skill banners, defeat cards). Each popup is inserted before the "black" child and disposes
 * itself when its transition or tween ends. UseSkill freezes Time.timeScale, and only the last
 * skill banner in superlist to finish hands control back to BattleManager.
 */
using UnityEngine;
using System.Collections.Generic;
using FairyGUI;
using DG.Tweening;
using LitJson;
using System;

public class BattlePanel : GPanelBase
{
    /// <summary>
    /// Seconds of the skip button's visibility timer; it is reset to 2 while the skip key is held,
    /// and the button fades once this drops to 1 or below.
    /// </summary>
    private float vistime = 2f;

    public GObject skipbtn, autobtn, speedbtn;

    /// <summary>
    /// Fill image inside the skip button; holding the skip key until it reaches 1 ends the guide
    /// battle. It is only assigned in guide battles.
    /// </summary>
    private GImage fillimage;

    /// <summary>
    /// Set from scaled Time.time just before UseSkill zeroes the time scale.
    /// </summary>
    public float lastuseskillTime;

    /// <summary>
    /// One entry per nonzero team slot, in team order; Update refreshes each of them every frame.
    /// </summary>
    public List<SkillBtn> skilllist = new List<SkillBtn>();

    /// <summary>
    /// Countdown that reveals a hidden skip button; it only runs while positive and the button is
    /// invisible.
    /// </summary>
    private float showtime;

    public ControlUITVG control;

    /// <summary>
    /// Skill banners still playing their transition; while this list is non-empty, Pause does
    /// nothing and UseSkill(false) is not sent.
    /// </summary>
    public List<GComponent> superlist = new List<GComponent>();

    private GComponent self;

    private GComponent enemy;

    /// <summary>
    /// Added to the panel's GameObject so that this plain class receives Unity's per-frame update
    /// through OnUpdate.
    /// </summary>
    private MonoComponent mono;

    private static BattlePanel _instance;

    /// <summary>
    /// Creates the panel object on first call; the UI itself is built later, by Show.
    /// </summary>
    public static BattlePanel GetInstance()
    {
        if(_instance == null)
        {
            _instance = new BattlePanel();
        }
        return _instance;
    }

    /// <summary>
    /// Called by Show once the component exists; every child lookup below depends on the "battle"
    /// package being loaded.
    /// </summary>
    public override void Init(GComponent c)
    {
        base.Init(c);

        mono = c.displayObject.gameObject.AddComponent<MonoComponent>();
        mono.OnUpdate = Update;

        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();

        GObject b = c.GetChild("CloseBtn");
        b.onClick.Add(Pause);
        // The close button opens the pause panel and is registered as the navigation back button,
        // not as a cell of the button table.
        control.backBtn = UIManager.GetInstance().AddTvBtnG(b);

        speedbtn = c.GetChild("SpeedBtn");
        speedbtn.onClick.Add(SpeedBtn);

        autobtn = c.GetChild("AutoBtn");
        autobtn.onClick.Add(AutoBtn);

        // Navigation order is speed, then auto, then the skill buttons in the order they are
        // filled below.
        List<TVBtnG> btns = new List<TVBtnG>();
        btns.Add(UIManager.GetInstance().AddTvBtnG(speedbtn));
        btns.Add(UIManager.GetInstance().AddTvBtnG(autobtn));

        GList l = c.GetChild("skill").asList;
        // Zero or negative ids are empty team slots and are skipped. For team [5,0,8], list
        // children 0 and 1 get heroes 5 and 8 with button indices 0 and 1, and every child from
        // index 2 on is disposed.
        List<int> ids = new List<int>(GameManager.savedata.account.teamlist);
        int index = 0;
        for(int i = 0; i < ids.Count; i++)
        {
            if(ids[i] > 0)
            {
                GComponent co = l.GetChildAt(index).asCom;
                SkillBtn sb = new SkillBtn();
                sb.Init(co);
                sb.SetHero(ids[i],index);
                skilllist.Add(sb);
                btns.Add(UIManager.GetInstance().AddTvBtnG(co));
                index++;
            }
        }
        // Disposes from the last child backward, so removing one child does not shift the indices
        // still to be visited.
        for(int i = l.numChildren - 1; i >= index; i--)
        {
            GComponent co = l.GetChildAt(i).asCom;
            co.Dispose();
        }

        // Guide battles get no navigation table; they show the hold-to-skip button instead,
        // starting fully transparent.
        if(BattleManager.GetInstance().battletype == BattleType.GUIDE)
        {
            SetControllerState("c1",1);
            skipbtn = gcom.GetChild("skip");
            skipbtn.alpha = 0;
            fillimage = skipbtn.asCom.GetChild("load").asImage;
        }
        else
        {
            // All other battle types get the navigation table over the collected buttons.
            // Controller c3 goes to 1 for daily battles and big normal levels, and c1 selects the
            // layout per battle type.
            control.refreshButtonsTable(btns,btns.Count,btns.Count,1,2);
            if(BattleManager.GetInstance().battletype == BattleType.Daily)
            {
                SetControllerState("c3",1);
                SetControllerState("c1",0);
            }
            else if(BattleManager.GetInstance().battletype == BattleType.NORMAL)
            {
                if(BattleManager.GetInstance().currentlevel.isBig)
                {
                    SetControllerState("c3",1);
                }
                
            }
            else
            {
                SetControllerState("c1",2);
            }
        }

        self = gcom.GetChild("self").asCom;
        enemy = gcom.GetChild("enemy").asCom;

        // Raises the time-over banner's sorting order so that it draws above the other HUD
        // children.
        gcom.GetChild("timeover").sortingOrder = 497;

        // In GameType.All, both player info panels switch their c1 controller to state 2.
        if(GameManager.GetInstance().gameType == GameType.All)
        {
            self.GetController("c1").selectedIndex = 2;
            enemy.GetController("c1").selectedIndex = 2;
        }
    }

    /// <summary>
    /// Uses unscaled delta time throughout, because Time.timeScale is zero during skill banners and
    /// guide pauses.
    /// </summary>
    private void Update()
    {
        for(int i = 0; i < skilllist.Count; i++)
        {
            skilllist[i].Update();
        }

        if(BattleManager.GetInstance().battletype == BattleType.GUIDE)
        {
            // While the skip button is hidden, only the reveal countdown runs, and the frame ends
            // here before any key handling.
            if(skipbtn != null)
            {
                if(!skipbtn.visible)
                {
                    if(skipbtn != null && showtime > 0)
                    {
                        showtime -= Time.unscaledDeltaTime;
                        if(showtime <= 0)
                        {
                            skipbtn.alpha = 0f;
                            skipbtn.visible = true;
                        }
                    }
                    return;
                }
            }

            // Holding Escape or joystick button 1, with no dialog showing, fills the ring at 1 per
            // second. At 60 fps each frame adds about 0.0167, so it reaches 1 after about 60
            // frames and the next held frame ends the guide. Holding also keeps the button opaque
            // and resets its visibility timer.
            if(Input.GetKey(KeyCode.Escape) || Input.GetKey(KeyCode.JoystickButton1))
            {
                if(DialogPanel.GetInstance().gcom == null || !DialogPanel.GetInstance().gcom.visible)
                {
                    if(fillimage.fillAmount >= 1)
                    {
                        BattleManager.GetInstance().TrueGuideOver();
                        fillimage.fillAmount = 0;
                    }
                    else
                        fillimage.fillAmount += Time.unscaledDeltaTime / 1f;
                    
                    skipbtn.alpha = 1f;

                    vistime = 2f;

                    return;
                }
            }

            // Releasing the key discards partial progress, so short presses never add up to a
            // skip.
            if(Input.GetKeyUp(KeyCode.Escape) || Input.GetKeyUp(KeyCode.JoystickButton1))
            {
                fillimage.fillAmount = 0;
            }

            // After release the button stays opaque while vistime drops from 2 to 1, then fades at
            // 1 alpha per second. When vistime runs out, alpha is forced to 0 and vistime is reset
            // to 2 for the next press.
            if(skipbtn.alpha > 0)
            {
                if(vistime > 0)
                {
                    vistime -= Time.unscaledDeltaTime;
                    if(vistime <= 1)
                    {
                        float f = skipbtn.alpha;
                        f -= Time.unscaledDeltaTime / 1f;
                        if(f < 0f)
                            f = 0f;
                        skipbtn.alpha = f;
                    }
                }
                else
                {
                    skipbtn.alpha = 0f;
                    vistime = 2f;
                }
            }
        }
    }

    /// <summary>
    /// Deselects the current navigation button and stops the controller from taking touch input.
    /// </summary>
    public void ControlSetNull()
    {
        control.nowBtn.Choose(false,true,true);
        control.StopReceivingTouch = true;
    }

    public void ShowTimeOver(bool b)
    {
        gcom.GetChild("timeover").visible = b;
    }

    /// <summary>
    /// Formats as minutes:seconds with zero-padded seconds: 125 gives "2:05" and 600 gives "10:00".
    /// Zero or negative input shows "0:00".
    /// </summary>
    public void RefreshTime(int sec)
    {
        if(sec <= 0)
        {
            gcom.GetChild("time").asTextField.text = "[color=#FFFFFF,#FFDC19]0:00[/color]";
        }
        else
            gcom.GetChild("time").asTextField.text = "[color=#FFFFFF,#FFDC19]" + sec / 60 + ":" + (sec % 60 < 10 ? "0" + sec % 60 : (sec % 60).ToString()) + "[/color]";
    }

    /// <summary>
    /// Passing true hides speed, auto and the skill list; ShowSpeedAndAuto restores only the first
    /// two.
    /// </summary>
    public void HideBattleUI(bool b)
    {
        gcom.GetChild("SpeedBtn").visible = !b;
        gcom.GetChild("AutoBtn").visible = !b;
        gcom.GetChild("skill").visible = !b;
    }

    public void ShowSpeedAndAuto()
    {
        gcom.GetChild("SpeedBtn").visible = true;
        gcom.GetChild("AutoBtn").visible = true;
    }

    /// <summary>
    /// Order matters: record the time, tell BattleManager a skill is running, freeze game time,
    /// then build the banner. The banner template depends on the hero's team.
    /// </summary>
    public void UseSkill(Hero h,SkillInfo s)
    {
        lastuseskillTime = Time.time;

        BattleManager.GetInstance().UseSkill(true);

        Time.timeScale = 0;

        GComponent gObject = UIPackage.CreateObject("battle", h.teamtype == TeamType.SELF ? "useskill" : "useskillenemy").asCom;
        gcom.AddChild(gObject);
        gObject.text = s.name;

        // Placing the popup before "black" in child order draws it under that child; the other
        // popups below use the same step.
        gcom.SetChildIndexBefore(gObject,gcom.GetChildIndex(gcom.GetChild("black")));

        // Clones the hero's skeleton, mirrors it for the enemy with a negative x scale, poses it
        // at skill2anim advanced by h.info.skillSkeleton, then freezes it with timeScale 0 to get
        // a still portrait.
        GameObject go = UnityEngine.Object.Instantiate(h.skeleton.gameObject);
        SkeletonAnimation skele = go.GetComponent<SkeletonAnimation>();
        skele.transform.localScale = new Vector3(h.teamtype == TeamType.SELF ? 100 : -100,100,100);
        skele.state.SetAnimation(0,h.skill2anim,false);
        skele.Update(h.info.skillSkeleton);
        skele.timeScale = 0f;

        GoWrapper g = new GoWrapper(skele.gameObject);

        gObject.GetChild("hero").asGraph.SetNativeObject(g);

        GameObject gp = UnityEngine.Object.Instantiate(Resources.Load("sgry/fx/electro")) as GameObject;

        g = new GoWrapper(gp);

        gObject.GetChild("fx").asGraph.SetNativeObject(g);

        superlist.Add(gObject);

        // When a banner ends it is removed and disposed. Only when none remain are UseSkill(false)
        // and RefreshSpeed called, so overlapping skills keep the battle frozen until every banner
        // has finished.
        gObject.GetTransition("t0").Play(
        () =>
        {
            superlist.Remove(gObject);
            gObject.Dispose();

            if(superlist.Count == 0)
            {
                BattleManager.GetInstance().UseSkill(false);
                BattleManager.GetInstance().RefreshSpeed();
            }
        });
    }

    /// <summary>
    /// Unlike UseSkill, this popup does not touch time scale or superlist. It is added to GRoot at
    /// the screen point of the role's "hp" child.
    /// </summary>
    public void UseSkill2(Role r,SkillInfo info)
    {
        GObject gObject = UIPackage.CreateObject("battle", "useskill2");
        GRoot.inst.AddChild(gObject);
        gObject.position = UIControlG.GetInstance().BattleToUIPoint(r.transform.FindChild("hp").position,gcom);
        gObject.text = info.name;

        gObject.asCom.GetTransition("t0").Play(()=>{
            gObject.Dispose();
        });
    }

    /// <summary>
    /// Zero or negative speed greys the icon.
    /// </summary>
    public void RefreshSpeedBtn(float speed)
    {
        if(speed > 0)
        {
            gcom.GetChild("SpeedBtn").asCom.GetChild("icon").grayed = false;
        }
        else
            gcom.GetChild("SpeedBtn").asCom.GetChild("icon").grayed = true;
    }

    /// <summary>
    /// Only acts in READY or FIGHTING. It reads "pay" from the account's action JSON, and a value
    /// of zero or below plays a refusal sound and shows a notice instead of changing speed.
    /// </summary>
    private void SpeedBtn()
    {
        if(BattleManager.GetInstance().battleprogress == BattleProgress.FIGHTING || BattleManager.GetInstance().battleprogress == BattleProgress.READY)
        {
            JsonData j = JsonMapper.ToObject(GameManager.savedata.account.action);
            int pay = int.Parse(j["pay"].ToString());
            if(pay <= 0)
            {
                AudioManager.GetInstance().PlaySound("ui/cant");
                UIManager.GetInstance().Notice("充值任意金额开启加速功能!", 1);
                return;
            }
            BattleManager.GetInstance().ChangeSpeed();
        }   
    }

    /// <summary>
    /// Resets the button controller to state 0 and greys the icon when auto is off.
    /// </summary>
    public void RefreshAutoBtn(bool open)
    {
        gcom.GetChild("AutoBtn").asCom.GetController("c1").selectedIndex = 0;
        gcom.GetChild("AutoBtn").asCom.GetChild("icon").grayed = !open;
    }

    private void AutoBtn()
    {
        BattleManager.GetInstance().ChangeAuto(); 
    }

    /// <summary>
    /// Guide battles show no defeat card. With self true, the card sits at x 885 in state 1 with
    /// names and icons in their own slots. Otherwise it sits at x 0 in state 0, with selfinfo and
    /// enemyinfo swapped between the slots. Either card drifts to local y -100 over 1.5 s after a
    /// 1.5 s delay.
    /// </summary>
    public void DefeatHero(bool self,HeroInfo selfinfo,HeroInfo enemyinfo)
    {
        if(BattleManager.GetInstance().battletype == BattleType.GUIDE)
        {
            return;
        }

        GComponent gObject = UIPackage.CreateObject("battle", "defeat").asCom;
        gcom.AddChild(gObject);

        gcom.SetChildIndexBefore(gObject,gcom.GetChildIndex(gcom.GetChild("black")));

        if(self)
        {
            gObject.SetPosition(885,200,0);
            gObject.displayObject.gameObject.transform.DOLocalMoveY(-100,1.5f).SetDelay(1.5f);
            gObject.GetController("c1").selectedIndex = 1;
            gObject.GetChild("selfname").asTextField.text = selfinfo.name;
            gObject.GetChild("self").icon = "ui://Lib/" + selfinfo.icon;
            gObject.GetChild("enemyname").asTextField.text = enemyinfo.name;
            gObject.GetChild("enemy").icon = "ui://Lib/" + enemyinfo.icon;
        }
        else
        {
            gObject.SetPosition(0,200,0);
            gObject.displayObject.gameObject.transform.DOLocalMoveY(-100,1.5f).SetDelay(1.5f);
            gObject.GetController("c1").selectedIndex = 0;
            gObject.GetChild("selfname").asTextField.text = enemyinfo.name;
            gObject.GetChild("self").icon = "ui://Lib/" + enemyinfo.icon;
            gObject.GetChild("enemyname").asTextField.text = selfinfo.name;
            gObject.GetChild("enemy").icon = "ui://Lib/" + selfinfo.icon;
        }

        gObject.GetTransition("t0").Play(()=>{
            gObject.Dispose();
        });
    }

    public void StartBattle()
    {
        AudioManager.GetInstance().PlaySound("fight_begin");
        if(BattleManager.GetInstance().battletype != BattleType.GUIDE)
            gcom.GetChild("startbattle").asCom.GetTransition("t0").Play();
    }

    /// <summary>
    /// Resets both health bars to full and fills in the player's nickname, best hero icon and fight
    /// power.
    /// </summary>
    public void RefreshPKInfo()
    {
        RefreshHp(100f,100f);
        self.GetChild("nickname").asTextField.text = GameManager.savedata.account.nickname; 
        self.GetChild("leader").icon = "ui://Lib/" + GameManager.GetInstance().GetTeamBest().icon;
        self.GetChild("power").asTextField.text = GameManager.GetInstance().GetFightPower() + "";
    }

    /// <summary>
    /// Uses the icon variant with a "-2" suffix when the loaded packages contain it, and the plain
    /// icon otherwise.
    /// </summary>
    public void SetEnemy(string name,string icon,string power)
    {
        enemy.GetChild("nickname").asTextField.text = name;
        enemy.GetChild("power").asTextField.text = power;
        string url = "ui://Lib/" + icon + "-2";
        if(UIPackage.GetItemByURL(url) != null)
        {
            enemy.GetChild("leader").asLoader.url = url;
        }
        else
        {
            enemy.GetChild("leader").asLoader.url = "ui://Lib/" + icon;
        }
    }

    public void RefreshStar(int star)
    {
        gcom.GetChild("star").asCom.GetController("star").selectedIndex = star;
    }

    /// <summary>
    /// Values are percentages from 0 to 100. The bar gets the raw value, but the label lifts small
    /// positive values to 0.1, so 0.04 shows "0.1%" rather than "0.0%" while exactly 0 still shows
    /// "0.0%".
    /// </summary>
    public void RefreshHp(float sh,float eh)
    {
        self.GetChild("hp").asProgress.value = sh;
        enemy.GetChild("hp").asProgress.value = eh;

        if(sh > 0 && sh < 0.1f) sh = 0.1f;
        if(eh > 0 && eh < 0.1f) eh = 0.1f;

        self.GetChild("hp").asProgress.GetChild("value").asTextField.text = "[color=#FFFFFF,#FFDC19]" + sh.ToString("f1") + "%[/color]";
        enemy.GetChild("hp").asProgress.GetChild("value").asTextField.text = "[color=#FFFFFF,#FFDC19]" + eh.ToString("f1") + "%[/color]";
    }

    public void InitDamge(int damage,Vector3 pos,DamageType type,bool right)
    {
        // str stays empty, so the text is just the number; recovery uses the "damage2" template.
        string str = string.Empty;
        string name = "damage";

        if(type == DamageType.RECOVER)
        {
            name = "damage2";
        }
        GObject gObject = UIPackage.CreateObject ("battle", name);
        gcom.AddChild(gObject);
        gcom.SetChildIndexBefore(gObject,gcom.GetChildIndex(gcom.GetChild("black")));

        gObject.asCom.text = str + damage;

        Transform trans = gObject.displayObject.gameObject.transform;

        // Centers the popup on the converted battle point, then offsets it by 10 on y.
        gObject.position = 
            UIControlG.GetInstance().BattleToUIPoint(pos,gcom) - (Vector3)gObject.size * 0.5f
                + Vector3.up * 10f;

        // Integer Random.Range excludes its upper bound, so the jump target shifts 15–19 on x
        // (negative when right is true) and 20–29 on y. Recovery popups keep their x and rise a
        // further 5–9.
        Vector3 f = new Vector3
            (trans.localPosition.x + UnityEngine.Random.Range(15,20) * (right ? -1 : 1),
                                    trans.localPosition.y + UnityEngine.Random.Range(20,30));
        if(type == DamageType.RECOVER)
        {
            f = new Vector3(trans.localPosition.x,f.y + UnityEngine.Random.Range(5,10));
        }

        // Jump power 45, one jump, over 0.7 s, with a random start delay of up to 0.11 s so that
        // simultaneous hits spread out; the popup is disposed on completion.
        trans.DOLocalJump
        (f,45,1,0.7f).SetDelay(UnityEngine.Random.Range(0f,0.11f))
            .OnComplete(()=>{
                gObject.Dispose();
            });
    }

    /// <summary>
    /// Controller c1 picks the status graphic from the enum's integer value, and c2 picks the side:
    /// 0 for the own team, 1 otherwise. Non-hero targets are scaled to 60%, and the tag rises 30
    /// over 1 s after a 0.5 s delay.
    /// </summary>
    public void InitState(BattleStateType type,Role target)
    {
        GComponent gObject = UIPackage.CreateObject("battle", "state").asCom;
        gcom.AddChild(gObject);

        gcom.SetChildIndexBefore(gObject,gcom.GetChildIndex(gcom.GetChild("black")));

        gObject.position = 
           UIControlG.GetInstance().BattleToUIPoint(target.transform.position,gcom) - (Vector3)gObject.size * 0.5f;

        gObject.GetController("c1").selectedIndex = (int)type;

        if(target.teamtype == TeamType.SELF)
        {
            gObject.GetController("c2").selectedIndex = 0;
        }
        else
        {
            gObject.GetController("c2").selectedIndex = 1;
        }

        if(!target.IsHero())
        {
            gObject.scale = Vector2.one * 0.6f;
        }
        Vector3 f = gObject.displayObject.gameObject.transform.localPosition;
        gObject.displayObject.gameObject.transform.DOLocalMoveY(f.y + 30,1f).SetDelay(0.5f);

        gObject.GetTransition("t0").Play(()=>{
            gObject.Dispose();
        });
    }

    /// <summary>
    /// Controller c1 is 0 for an increase and 1 for a decrease; the tag rises 10 over 1 s after a
    /// 0.1 s delay.
    /// </summary>
    public void InitAttribteChange(string n,bool up,Vector3 targetpos)
    {
        GComponent gObject = UIPackage.CreateObject("battle", "attributechange").asCom;
        gcom.AddChild(gObject);

        gcom.SetChildIndexBefore(gObject,gcom.GetChildIndex(gcom.GetChild("black")));

        gObject.position = 
           UIControlG.GetInstance().BattleToUIPoint(targetpos,gcom) - (Vector3)gObject.size * 0.5f;

        gObject.GetController("c1").selectedIndex = up ? 0 : 1;
        gObject.text = n;

        Vector3 f = gObject.displayObject.gameObject.transform.localPosition;
        gObject.displayObject.gameObject.transform.DOLocalMoveY(f.y + 10,1f).SetDelay(0.1f);

        gObject.GetTransition("t0").Play(()=>{
            gObject.Dispose();
        });
    }

    /// <summary>
    /// Opens the pause panel only outside guide battles, once guide[0] has reached 2, with no skill
    /// banner playing, and in READY or FIGHTING.
    /// </summary>
    private void Pause()
    {
        if(BattleManager.GetInstance().battletype != BattleType.GUIDE && GameManager.savedata.account.guide[0] >= 2)
        {
            if(superlist.Count == 0)
            {
                if(BattleManager.GetInstance().battleprogress == BattleProgress.FIGHTING 
                || BattleManager.GetInstance().battleprogress == BattleProgress.READY)
                {
                    PausePanel.GetInstance().Show(true);
                }
            }
        }
    }

    /// <summary>
    /// Clears both lists after the base dispose, so that the next Init starts without stale buttons
    /// or banners.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();
        skilllist.Clear();
        superlist.Clear();
    }

    /// <summary>
    /// A null gcom or transform, on first use or after Dispose, loads the package and rebuilds the
    /// panel.
    /// </summary>
    public override void Show(bool b)
    {
        if(gcom == null || transform == null)
        {
            UIPackage.AddPackage("ui/battle");

            GComponent g = UIPackage.CreateObject("battle", "BattlePanel").asCom;
            GRoot.inst.AddChild(g);
            Init(g);

            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
        }

        base.Show(b);

        if(b)
        {
            // The speed button shows its lock state when the stored "pay" action equals 0.
            if(int.Parse(GameManager.savedata.GetAction("pay")) == 0)
            {
                speedbtn.asCom.GetController("lock").selectedIndex = 1;
            }
            else
            {
                speedbtn.asCom.GetController("lock").selectedIndex = 0;
            }

            UIControlG.GetInstance().changeUIImmediatly(transform.gameObject);

            // guide[3] of 1 or more selects layout c2 = 1.
            if(GameManager.savedata.account.guide[3] >= 1)
            {
                SetControllerState("c2",1);
            }
            else
            {
                SetControllerState("c2",0);
            }
        }
        else
        {
            
            // Hiding unloads the package and disposes this panel and the pause panel, so the next
            // Show rebuilds both.
            UIPackage.RemovePackage("ui/battle");
            Dispose();
            PausePanel.GetInstance().Dispose();
        }
    }
}

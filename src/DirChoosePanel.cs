/*
 * Pops up a small chooser that shows either a hero or an equipment icon, with up, down, left and
 * right buttons, each bound to an Action supplied by the caller. Refresh stores the four actions
 * and shows the panel, building it through Init on first use. A button click or the matching
 * direction on the ControlUITVG runs the stored action only when it is not null, and hides the
 * panel before calling it. Hiding closes the UI, removes the ui/dirchoose package and disposes the
 * panel, so every later Show(true) builds it again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using FairyGUI;
public class DirChoosePanel :GPanelBase {


    public GComponent up;
    public GComponent down;
    public GComponent left;
    public GComponent right;



    /// <summary>
    /// Icon wrappers created once with the singleton and initialised again on each rebuild.
    /// </summary>
    private HeroIcon herobtn = new HeroIcon();
    private RewardItem equip = new RewardItem();

    private Action upAct;
    private Action downAct;
    private Action leftAct;
    private Action rightAct;


    public DirChoosePanel()
    {

    }

    private static DirChoosePanel _instance;
    public static DirChoosePanel GetInstance()
    {
        if (_instance == null)
            _instance = new DirChoosePanel();
        return (DirChoosePanel)_instance; 
    }

    public override void Init(GComponent c)
    {
        base.Init(c);
        ControlUITVG control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        //加个关闭
        GObject backbtn = c.GetChild("CloseBtn");
        backbtn.onClick.Add(Close);
        TVBtnG backtvbtn = UIManager.GetInstance().AddTvBtnG(backbtn);

        control.backBtn = backtvbtn;


        herobtn.Init(c.GetChild("icon").asCom);

        equip.Init(c.GetChild("equipIcon").asCom);

        // Direction input on the control uses the same handlers as the four buttons.
        control.upAction = UpBtn;
        control.downAction = DownBtn;
        control.leftAction = LeftBtn;
        control.rightAction = RightBtn;






        up = c.GetChild("Up").asCom;
        // Each arrow's own c1 controller is set to a different page: up 0, down 1, left 2, right
        // 3.
        up.GetController("c1").SetSelectedIndex(0);
        up.onClick.Add(UpBtn);

        down = c.GetChild("Down").asCom;
        c.GetChild("Down").asCom.GetController("c1").SetSelectedIndex(1);
        down.onClick.Add(DownBtn);

        left = c.GetChild("Left").asCom;
        c.GetChild("Left").asCom.GetController("c1").SetSelectedIndex(2);
        left.onClick.Add(LeftBtn);

        right = c.GetChild("Right").asCom;
        c.GetChild("Right").asCom.GetController("c1").SetSelectedIndex(3);
        right.onClick.Add(RightBtn);

        List<TVBtnG> btnlist = new List<TVBtnG>();

        // The control receives an empty button table; input reaches the panel through the
        // direction actions.
        control.refreshButtonsTable(btnlist, btnlist.Count, 0, 0, 0, 0);

    }


    private void UpBtn()
    {
        if (upAct != null)
        {
            // Hides and disposes the panel before running the callback, so the callback runs with
            // the chooser already closed.
            Show(false);
            upAct();
        }
    }

    void DownBtn()
    { 
        if (downAct != null)
        {
            Show(false);
            downAct();
        }
    }
    void LeftBtn()
    {
        if (leftAct != null)
        {
            Show(false);
            leftAct();
        }
    }
    public void RightBtn()
    { 
        if (rightAct != null)
        {
            Show(false);
            rightAct();
        }
    }



    public void Refresh(Action up, Action down, Action left, Action right,int id, DirChooseType type)
    {
        upAct = up;
        downAct = down;
        leftAct = left;
        rightAct = right;

        Show(true);

        // Controller c1 goes to page 1 when a left or right action is supplied.
        if (left!=null || right!=null)
        {
            SetControllerState("c1", 1);
        }


        // Controller c3 selects the icon: 0 for a hero, 2 for a special hero, 1 for equipment.
        if (type==DirChooseType.HERO)
        {
            SetControllerState("c3", 0);
            herobtn.Refresh(GameManager.savedata.GetHeroSave(id));
        }else if (type==DirChooseType.SPECIALHERO)
        {
            SetControllerState("c3", 2);
            SpecialHeroSave special = GameManager.savedata.GetSpecialHeroSave(id);
            // A special hero is shown as the hero whose id is derived from its step, at its saved
            // level.
            int herid=GameManager.GetInstance().GetSpecialHeroID(special.step);
            herobtn.Refresh(new HeroSave(herid,special.lv,0));
        }
        else
        {
            SetControllerState("c3", 1);
            // Any other type shows id as one piece of equipment.
            Reward r = new Reward(RewardType.Equip, id, 1);
            equip.Refresh(r,0);
        }



    }



    public override void Show(bool b)
    {

        if (gcom == null || transform == null)
        {

            UIPackage.AddPackage("ui/dirchoose");

            GComponent c = UIPackage.CreateObject("dirchoose", "DirChoosePanel").asCom;
            GRoot.inst.AddChild(c);
            Init(c);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();

            // On opening, hands control to GameManager.CheckGuide while the treasure guide is not
            // finished.
            openAct = () =>
            {
                if (!GuideTreasure.GetInstance().guideOver)
                {
                    GameManager.GetInstance().CheckGuide();
                }
            };

        }

        base.Show(b);


        if (b)
        {
            UIControlG.GetInstance().addUI(transform.gameObject);
        }
        else
        {
            // Hiding tears the panel down completely instead of only making it invisible.
            UIControlG.GetInstance().closeUI(transform.gameObject);

            UIPackage.RemovePackage("ui/dirchoose");

            Dispose();
            
        }
    }


    /// <summary>
    /// Removes the package and disposes the panel without calling closeUI on UIControlG.
    /// </summary>
    public void  DisposeByOtherPanel()
    {

        UIPackage.RemovePackage("ui/dirchoose");

        Dispose();
    }









}

using System.Collections;
using FairyGUI;
using UnityEngine;

/// <summary>
/// The tutorial battle's guide on slot 0: page 0 points at the first hero skill that is ready (the
/// battle stands still until it is used), page 1 at the win screen's next button; texts from set 100.
/// </summary>
public class Guide01 : GuideBase
{
    static Guide01 _instance;
    // False only in the tutorial battle until its skill has been used.
    public bool skillOver = true;
    private int skillindex;

    public static Guide01 GetInstance()
    {
        if (_instance == null)
            _instance = new Guide01();
        return _instance;
    }

    public void SetSkillIndex(int index)
    {
        skillindex = index;
    }

    public override void Init(GComponent c)
    {
        guideIndex = 0;
        base.Init(c);
        if (myGuide.Count == 0)
        {
            myGuide.Add(SkillHole());
            myGuide.Add(NextHole());
        }
        guideTextList = GameManager.localdata.GetGuideText(100);
    }

    /// <summary>Page 1 belongs to the win screen: after the skill the guide waits hidden for it.</summary>
    public override void UpdateGuide(bool save)
    {
        if (pageindex >= myGuide.Count || (pageindex == 1 && BattleWinPanel.GetInstance().gcom == null))
        {
            UIControlG.IsOnGuideControl = false;
            Show(false);
            return;
        }
        mono.StartCoroutine(Wait(myGuide[pageindex]));
        base.UpdateGuide(save);
    }

    IEnumerator SkillHole()
    {
        GObject target = BattlePanel.GetInstance().skilllist[skillindex].gcom;
        Vector2 pos = target.TransformPoint(new Vector2(target.width / 2, target.height / 2), gcom);
        ShowNext(false);
        if (guideTextList.Count > 0) current.AddTypingEffect(guideTextList[0]);
        current.ContinueAct = () =>
        {
            skillOver = true;
            GameManager.savedata.SetGuide(0, 1);
            BattleManager.GetInstance().RefreshSpeed();
            BattlePanel.GetInstance().skilllist[skillindex].OnClick();
            ContinueBtn();
        };
        current.DigHole(pos, () =>
        {
            canDo = true;
        }, target.width * 1.5f, target.height * 1.5f, 3, 1);
        yield return null;
    }

    IEnumerator NextHole()
    {
        GObject target = BattleWinPanel.GetInstance().nextbtn;
        Vector2 pos = target.TransformPoint(new Vector2(target.width / 2, target.height / 2), gcom);
        ShowNext(false);
        if (guideTextList.Count > 1) current.AddTypingEffect(guideTextList[1]);
        current.ContinueAct = () =>
        {
            ContinueBtn();
            BattleWinPanel.GetInstance().nextbtn.onClick.Call();
        };
        current.DigHole(pos, () =>
        {
            canDo = true;
        }, target.width * 1.5f, target.height * 1.5f, 3, 1);
        yield return null;
    }

    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            UIPackage.AddPackage("ui/guide");
            GComponent g = UIPackage.CreateObject("guide", "guide01").asCom;
            GRoot.inst.AddChild(g);
            Init(g);
            gcom.MakeFullScreen();
            g.sortingOrder = 500;
        }
        base.Show(b);
        if (b)
        {
            StartAt(GameManager.savedata.account.guidestep[0]);
        }
        else
        {
            Dispose();
        }
    }
}

/*
 * Runs the slot 1 singleton guide. It alternates dialogue lines with holes on the main menu's
 * special hero button, an unlockable special hero, the team button and team slot 3. Presses that
 * open another panel hide the guide and increment pageindex, so it resumes on the next Show.
 * UnlockHoleText also writes the new step to save data itself. Past the last step, UpdateGuide
 * disposes the previous GuideCom, hides, marks the guide over and saves progress 2.
 */
using System.Collections;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;

public class GuideSpecial : GuideBase
{
    static GuideSpecial _instance;

    public GuideSpecial() { }
    public static GuideSpecial GetInstance()
    {
        if (_instance == null) _instance = new GuideSpecial();
        return _instance;
    }

    public override void Init(GComponent c)
    {
        guideIndex = 1;
        base.Init(c);

        // Steps are added only when the list is empty, so repeated Init calls keep one copy.
        if (myGuide.Count == 0)
        {
            myGuide.Add(TypingText(0));
            myGuide.Add(SpecialHeroHoleText());
            myGuide.Add(TypingText(1));
            myGuide.Add(UnlockHoleText());
            myGuide.Add(TypingText(2));
            myGuide.Add(TeamHoleText());
            myGuide.Add(ChooseSpecialHeroHole());
            myGuide.Add(TypingText(3));
        }
        guideTextList = GameManager.localdata.GetGuideText(1100);
    }

    public override void UpdateGuide(bool save)
    {
        if (pageindex >= myGuide.Count)
        {
            disposeBeforGuideCom();
            Show(false);
            guideOver = true;
            UIControlG.IsOnGuideControl = false;
            GameManager.savedata.SetGuide(1, 2);
        }
        else
        {
            if (firstOpen)
            {
                firstOpen = false;
                mono.StartCoroutine(Wait(myGuide[pageindex]));
            }
            else
            {
                mono.StartCoroutine(myGuide[pageindex]);
            }
        }
        base.UpdateGuide(save);
    }

    IEnumerator TypingText(int index)
    {
        ShowNext(true);
        // An index past the end of guideTextList uses AddTypingEffect's default line.
        if (index >= guideTextList.Count)
        {
            current.AddTypingEffect(null, null);
        }
        else
        {
            current.AddTypingEffect(guideTextList[index], null);
        }
        yield return null;
    }

    IEnumerator ChooseSpecialHeroHole()
    {
        // Selects team slot 3 in TeamPanel's own control before its guideMask is highlighted. The
        // step ends by itself when transition t8 finishes.
        TeamPanel.GetInstance().control.ChangeChooseBtn(TeamPanel.GetInstance().btnlist[3].transform.GetComponent<TVBtnG>());
        GObject targetbtn = TeamPanel.GetInstance().btnlist[3].gcom.GetChild("guideMask");
        ShowNext(false);
        current.overDispose = false;
        // The hole is measured and dug only after Wait, once the team panel has laid out.
        yield return mono.StartCoroutine(Wait());
        var pos = targetbtn.TransformPoint(new Vector2(targetbtn.width / 2, targetbtn.height / 2), gcom);
        current.DigHole(pos, delegate
        {
            canDo = true;
            ContinueBtn();

        }, targetbtn.width * 1.5f, targetbtn.height * 1.5f, 8, 0);
        yield return null;
    }
    /// <summary>
    /// The press selects and triggers the main menu team button, then advances in place with
    /// ContinueBtn instead of hiding the guide.
    /// </summary>
    IEnumerator TeamHoleText()
    {
        GObject targetbtn = MainMenu.GetInstance().teambtn;
        var pos = targetbtn.TransformPoint(new Vector2(targetbtn.width / 2, targetbtn.height / 2), gcom);
        ShowNext(false);
        current.ContinueAct = delegate
        {
            MainMenu.GetInstance().control.ChangeChooseBtn(MainMenu.GetInstance().teambtn.displayObject.gameObject.GetComponent<TVBtnG>());
            MainMenu.GetInstance().TeamBtn();
            ContinueBtn();
        };
        current.DigHole(pos, delegate
        {
            canDo = true;
        }, targetbtn.width * 1.5f, targetbtn.height * 1.5f, 8, 1);
        yield return null;
    }

    /// <summary>
    /// The press calls SpecialHeroBtn, increments pageindex and hides, leaving UnlockHoleText's
    /// page for the next Show.
    /// </summary>
    IEnumerator SpecialHeroHoleText()
    {
        GObject targetbtn = MainMenu.GetInstance().specialHerobtn;
        var pos = targetbtn.TransformPoint(new Vector2(targetbtn.width / 2, targetbtn.height / 2), gcom);
        ShowNext(false);
        current.ContinueAct = delegate
         {
             MainMenu.GetInstance().SpecialHeroBtn();
             pageindex++;
             Show(false);
         };
        current.DigHole(pos, delegate
        {
            canDo = true;
        }, targetbtn.width * 1.5f, targetbtn.height * 1.5f, 8, 1);
        yield return null;
    }

    IEnumerator UnlockHoleText()
    {
        // The second entry's price text is overwritten before its position and size are measured.
        SpecialHeroPanel.GetInstance().specialHeroList[1].priceText.text = "免费";
        GObject targetbtn = SpecialHeroPanel.GetInstance().specialHeroList[1].gcom;
        var pos = targetbtn.TransformPoint(new Vector2(targetbtn.width / 2, targetbtn.height / 2), gcom);
        ShowNext(false);
        // The press hides the guide, releases guide control, unlocks the entry, and saves the
        // incremented page with SetGuideStep for slot 1.
        current.ContinueAct = delegate
         {
             Show(false);
             UIControlG.IsOnGuideControl = false;
             SpecialHeroPanel.GetInstance().specialHeroList[1].Unlock();
             pageindex++;
             GameManager.savedata.SetGuideStep(1, pageindex);
         };
        current.DigHole(pos, delegate
        {
            canDo = true;
        }, targetbtn.width * 1.02f, targetbtn.height * 1.01f, 3, 1, string.Empty, true);
        current.SetHandPos(SpecialHeroPanel.GetInstance().specialHeroList[1].gcom.GetChild("buttonBg"));
        yield return null;
    }

    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            UIPackage.AddPackage("ui/guide");
            var guideSpecial = UIPackage.CreateObject("guide", "guideSpecial").asCom;
            GRoot.inst.AddChild(guideSpecial);
            Init(guideSpecial);

            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
            guideSpecial.sortingOrder = 400;
        }
        base.Show(b);
        if (b)
        {
            // A pageindex ahead of the saved step for slot 1 wins; otherwise the saved step is
            // used.
            if (pageindex > GameManager.savedata.account.guidestep[1])
            {
                StartAt(pageindex);
            }
            else
            {
                StartAt(GameManager.savedata.account.guidestep[1]);
            }
        }
        else
        {
            Dispose();
        }

    }
}

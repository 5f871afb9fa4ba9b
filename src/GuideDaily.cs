/*
 * Plays a three-line singleton dialogue guide under guide slot 7, with lines from
 * GetGuideText(1700). Show builds the component when missing and starts at the larger of pageindex
 * and the saved step. UpdateGuide starts the line at pageindex, or past the end hides, marks the
 * guide over, releases guide control and saves progress 1.
 */
using System.Collections;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;

public class GuideDaily : GuideBase
{
    static GuideDaily _instance;
    public GuideDaily() { }
    public static GuideDaily GetInstance()
    {
        if (_instance == null) _instance = new GuideDaily();
        return _instance;
    }
    public override void Init(GComponent c)
    {
        guideIndex = 7;
        base.Init(c);

        // Lines are added only when the list is empty, so repeated Init calls do not duplicate
        // them.
        if (myGuide.Count == 0)
        {
            myGuide.Add(TypingText(0));
            myGuide.Add(TypingText(1));
            myGuide.Add(TypingText(2));
        }
        guideTextList = GameManager.localdata.GetGuideText(1700);
    }

    public override void UpdateGuide(bool save)
    {
        if (pageindex >= myGuide.Count)
        {
            Show(false);
            guideOver = true;
            UIControlG.IsOnGuideControl = false;
            GameManager.savedata.SetGuide(7, 1);
        }
        else
        {
            if (firstOpen)
            {
                firstOpen = false;
                // Only the first line after opening goes through Wait.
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

    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            UIPackage.AddPackage("ui/guide");
            var guideCountryFight = UIPackage.CreateObject("guide", "guideDaily").asCom;
            GRoot.inst.AddChild(guideCountryFight);
            Init(guideCountryFight);

            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
            guideCountryFight.sortingOrder = 400;
        }
        base.Show(b);
        if (b)
        {
            // A pageindex ahead of the saved step wins; otherwise the saved step is used.
            if (pageindex > GameManager.savedata.account.guidestep[7])
            {
                StartAt(pageindex);
            }
            else
            {
                StartAt(GameManager.savedata.account.guidestep[7]);
            }
        }
        else
        {
            Dispose();
        }

    }
}

/*
 * Runs a short singleton guide for the country fight panel under guide slot 9: four dialogue
 * lines, a highlight of the panel's guideMask, and a closing line. Show builds the component when
 * missing and starts at the larger of pageindex and the saved step. UpdateGuide runs the step at
 * pageindex. Past the end it hides, saves progress 1 and calls ShowUpdateTime on
 * CountryFightPanel. The highlight step advances by itself after a delay and hands over to
 * GuideRewardDetailPanel.
 */
using System.Collections;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;

public class GuideCountryFight : GuideBase
{
    static GuideCountryFight _instance;
    public GuideCountryFight() { }
    public static GuideCountryFight GetInstance()
    {
        if (_instance == null) _instance = new GuideCountryFight();
        return _instance;
    }
    public override void Init(GComponent c)
    {
        guideIndex = 9;
        base.Init(c);

        // Steps are added only while the list is empty, so a second Init keeps the existing
        // coroutines instead of duplicating them.
        if (myGuide.Count == 0)
        {
            myGuide.Add(TypingText(0));
            myGuide.Add(TypingText(1));
            myGuide.Add(TypingText(2));
            myGuide.Add(TypingText(3));
            myGuide.Add(PointReward());
            myGuide.Add(TypingText(4));
        }
        guideTextList = GameManager.localdata.GetGuideText(1900);
    }

    public override void UpdateGuide(bool save)
    {
        if (pageindex >= myGuide.Count)
        {
            Show(false);
            guideOver = true;
            UIControlG.IsOnGuideControl = false;
            GameManager.savedata.SetGuide(9, 1);
            CountryFightPanel.GetInstance().ShowUpdateTime();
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

    /// <summary>
    /// Uses transition t8, and when it finishes a coroutine takes over after 2 seconds. That
    /// coroutine increments pageindex, hides this guide and shows the reward detail panel, so no
    /// press is needed.
    /// </summary>
    IEnumerator PointReward()
    {
        GObject targetbtn = CountryFightPanel.GetInstance().gcom.GetChild("guideMask");
        var pos = targetbtn.TransformPoint(new Vector2(targetbtn.width / 2, targetbtn.height / 2), gcom);

        ShowNext(false);
        current.DigHole(pos, delegate
        {
            mono.StartCoroutine(WaitContinue(2));
        }, targetbtn.width * 1.2f, targetbtn.height * 1.2f, 8, 0);
        yield return null;
    }

    IEnumerator WaitContinue(int second)
    {
        yield return new WaitForSeconds(second);
        pageindex++;
        canDo = true;
        Show(false);
        GuideRewardDetailPanel.GetInstance().Show(true);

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
            var guideCountryFight = UIPackage.CreateObject("guide", "guideCountryFight").asCom;
            GRoot.inst.AddChild(guideCountryFight);
            Init(guideCountryFight);

            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
            guideCountryFight.sortingOrder = 400;
        }
        base.Show(b);
        if (b)
        {
            // Reads slot 9 directly; this must match the guideIndex set in Init.
            if (pageindex > GameManager.savedata.account.guidestep[9])
            {
                StartAt(pageindex);
            }
            else
            {
                StartAt(GameManager.savedata.account.guidestep[9]);
            }
        }
        else
        {
            Dispose();
        }

    }
}

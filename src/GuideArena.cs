/*
 * Runs the arena tutorial for guide slot 6: three text steps, a highlight of the arena's
 * description button, and a final text step, with lines from text key 1600. Init clears and
 * rebuilds the step list each time, and the saved step for slot 6 picks where it resumes. When the
 * steps run out, value 1 is saved for slot 6 and the guide hides.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FairyGUI;
using System;

public class GuideArena : GuideBase
{
    static GuideArena _instance;
    public GuideArena() : base()
    {
    }
    public static GuideArena GetInstance()
    {
        if (_instance == null)
            _instance = new GuideArena();

        return _instance;
    }

    public override void Init(GComponent c)
    {
        // Slot 6 must be set before base.Init, which reads guidestep at this slot.
        guideIndex = 6;
        base.Init(c);
        // Steps are built again on each Init, as a step already run cannot run again, and
        // pageindex selects which entry runs next.
        myGuide.Clear();
        {
            //点击并打字
            myGuide.Add(TypingText(0));
            myGuide.Add(TypingText(1));
            myGuide.Add(TypingText(2));
            myGuide.Add(GoDesHoleText());
            myGuide.Add(TypingText(3));

        }
        guideTextList = GameManager.localdata.GetGuideText(1600);

    }

    public override void UpdateGuide(bool save)
    {
        // After the end is reached there is no early return, so base.UpdateGuide still runs.
        if (pageindex >= myGuide.Count)
        {
            Show(false);
            guideOver = true;
            UIControlG.IsOnGuideControl = false;
            GameManager.savedata.SetGuide(6, 1);
        }
        else
        {
            if (firstOpen)
            {
                firstOpen = false;
                // Only the first step this object starts waits eight end-of-frame yields.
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
        // Text 3 comes after the description opens and appears one second later.
        if(index == 3){
            yield return new WaitForSeconds(1);
        }
        ShowNext(true);
        if (index >= guideTextList.Count)
        {

            current.AddTypingEffect(null);

        }
        else
        {
            current.AddTypingEffect(guideTextList[index]);
        }
        yield return null;
    }
    IEnumerator GoDesHoleText()
    {
        GObject targetbtn = ArenaPanel.GetInstance().desBtn;
        Vector2 pos = targetbtn.TransformPoint(new Vector2(targetbtn.width / 2, targetbtn.height / 2), gcom);

        ShowNext(false);
        // Opens the arena description, then advances to the last text step.
        current.ContinueAct = () =>
        {
            ArenaPanel.GetInstance().ShowDes();
            ContinueBtn();
        };

        current.DigHole(pos, () =>
        {
            canDo = true;
        }, targetbtn.width * 1.5f, targetbtn.height * 1.5f, 8, 1);
        yield return null;
    }


    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            UIPackage.AddPackage("ui/guide");
            GComponent gcom1 = UIPackage.CreateObject("guide", "guideArena").asCom;
            GRoot.inst.AddChild(gcom1);
            Init(gcom1);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
            gcom1.sortingOrder = 400;
        }
        base.Show(b);

		if (b)
		{
			// Resumes at the larger of pageindex and the saved step for slot 6.
			if(pageindex > GameManager.savedata.account.guidestep[6]){
				StartAt(pageindex);
			}
			else{
				StartAt(GameManager.savedata.account.guidestep[6]);
			}

		} else {
			Dispose();
		}
    }
}

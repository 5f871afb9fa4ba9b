/*
 * Runs the training and hero tutorial for guide slot 0, with its lines loaded from text key 300.
 * Steps are coroutines kept in myGuide, and pageindex chooses which one runs. Hole steps highlight
 * a control of the training, hero or fixed-equip panels and press it from ContinueAct. Several
 * steps keep their GuideCom on screen through overDispose = false, and a later
 * disposeBeforGuideCom removes it. A few steps hide the guide and save their step, so the tutorial
 * continues on the next Show(true).
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FairyGUI;
using System;
using System.Linq;

public class Guide03 : GuideBase
{

    /// <summary>
    /// Set true in UnlockTrainHole's continue action, just before the slot is unlocked and the
    /// guide hides.
    /// </summary>
    public bool waitNotice;
    static Guide03 _instance;
    public Guide03() : base()
    {
    }
    public static Guide03 GetInstance()
    {
        if (_instance == null)
            _instance = new Guide03();

        return _instance;
    }

    public override void Init(GComponent c)
    {
        // Slot 0 is read by base.Init to restore pageindex and to skip finished children.
        guideIndex = 0;
        base.Init(c);
        if (myGuide.Count == 0)
        {
            //点击并打字
            myGuide.Add(TypingText(0));
            myGuide.Add(TrainHole());
            myGuide.Add(TypingText(1));
            myGuide.Add(UnlockTrainHole());
            myGuide.Add(TypingText(2));
            myGuide.Add(UseTrainHoleText());
            myGuide.Add(ChooseHeroHoleText());
            myGuide.Add(TypingText(3));
            myGuide.Add(TimeHole());
            myGuide.Add(TypingText(4));
            myGuide.Add(QuickHoleText());
            myGuide.Add(TypingText(5));
            myGuide.Add(TypingText(6));
            myGuide.Add(HeroHole());
            myGuide.Add(LeftDetail());
            myGuide.Add(TypingText(7));
            // Adds four pairs, HeroDetail(0) with TypingText(8) through HeroDetail(3) with
            // TypingText(11), which is why the next text index is 12.
            for (int i = 0; i < 4; i++)
            {
                myGuide.Add(HeroDetail(i));
                myGuide.Add(TypingText(8 + i));
            }
            myGuide.Add(TypingText(12));
            myGuide.Add(TypingText(13));
            myGuide.Add(FixedEquipHoleText());
            myGuide.Add(TypingText(14));
            myGuide.Add(LevelUpHoleText());
            myGuide.Add(TypingText(15));
        }
        guideTextList = GameManager.localdata.GetGuideText(300);

    }

    public override void UpdateGuide(bool save)
    {
        // At the end it closes the fixed-equip panel if visible and, when the hero panel is shown,
        // sets its "c3" controller back to 0 and refreshes fixed equipment; completion itself is
        // saved in LevelUpHoleText.
        if (pageindex >= myGuide.Count)
        {
            Show(false);
            guideOver = true;
            if(FixedEquipPanel.GetInstance().gcom != null && FixedEquipPanel.GetInstance().gcom.visible){
                FixedEquipPanel.GetInstance().Close();
            }
            UIControlG.IsOnGuideControl = false;
            if (HeroPanel.GetInstance().gcom != null && HeroPanel.GetInstance().gcom.visible)
            {
                HeroPanel.GetInstance().SetControllerState("c3", 0);
                HeroPanel.GetInstance().RefreshFixedEquip(true);
            }
            return;
        }
        else
        {
            // Only the first step this object starts waits eight end-of-frame yields through Wait.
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
        // Saves pageindex only when save is true.
        base.UpdateGuide(save);
    }
    IEnumerator TypingText(int index)
    {
         // Text 3 appears one second after its step starts.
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
        // Text 5 comes after the quick-train step: it closes the training panel if open and moves
        // main-menu selection to the hero button highlighted by HeroHole.
        if (index == 5)
        {
            if (TrainPanel.GetInstance().gcom != null && TrainPanel.GetInstance().gcom.visible)
            {
                TrainPanel.GetInstance().Close();
            }
            MainMenu.GetInstance().control.ChangeChooseBtn(MainMenu.GetInstance().herobtn.displayObject.gameObject.GetComponent<TVBtnG>());
            
        }
        else if (index == 12)
        {
            // Text 12 removes the last kept hero-detail wrapper and scrolls the hero list back to
            // its first item.
            disposeBeforGuideCom();
            HeroPanel.GetInstance().outCom.asList.ScrollToView(0, true, true);
        }
        yield return null;
    }

    IEnumerator FixedEquipHoleText()
    {
        // Targets the "bg" child of the first fixed-equip entry.
        GObject targetbtn = HeroPanel.GetInstance().fixedequiplist[0].gcom.GetChild("bg");
        Vector2 pos = targetbtn.TransformPoint(new Vector2(targetbtn.width / 2, targetbtn.height / 2), gcom);

        ShowNext(false);
        current.ContinueAct = () =>
        {
            HeroPanel.GetInstance().fixedequiplist[0].OnClick();
            ContinueBtn();
        };

        current.DigHole(pos, () =>
        {
            canDo = true;
        }, targetbtn.width * 1.5f, targetbtn.height * 1.5f, 8, 1);
        yield return null;
    }


    IEnumerator LevelUpHoleText()
    {
        // Clears any kept wrappers before this step's hole is dug.
        disposeBeforGuideCom();
        GObject targetbtn = FixedEquipPanel.GetInstance().button;
         FixedEquipPanel.GetInstance().gcom.GetChild("priceText").text = "免费";
        // Hole centre is 45 units above the button's middle; the hole is a square whose side is
        // 3.2 times the button's height.
        Vector2 pos = targetbtn.TransformPoint(new Vector2(targetbtn.width / 2, targetbtn.height / 2 - 45), gcom);

        ShowNext(false);
        current.ContinueAct = () =>
        {
            // Value 4 for slot 0 is saved before the level-up click; the step then hides the
            // guide, so TypingText(15) runs on the next show.
            GameManager.savedata.SetGuide(0, 4);
            FixedEquipPanel.GetInstance().OnClick();
             pageindex++;
            Show(false);
        };

        current.DigHole(pos, () =>
        {
            canDo = true;
        }, targetbtn.height * 3.2f, targetbtn.height * 3.2f, 8, 1);
        current.SetHandPos(FixedEquipPanel.GetInstance().gcom.GetChild("button"));
        yield return null;
    }
    IEnumerator LeftDetail()
    {
        // Sets "c3" to 1 and selects the first hero so the detail view with "guideMask" is on
        // screen before its position is read.
        HeroPanel.GetInstance().SetControllerState("c3", 1);
        HeroPanel.GetInstance().heroiconlist[0].OnClick();
        GObject targetbtn = HeroPanel.GetInstance().heropaneldetail.gcom.GetChild("guideMask");
        Vector2 pos = targetbtn.TransformPoint(new Vector2(targetbtn.width / 2, targetbtn.height / 2), gcom);

        ShowNext(false);
        // With overDispose false, ContinueBtn keeps this wrapper in noDisposeComs, and
        // HeroDetail(0) removes it later.
        current.overDispose = false;

        current.DigHole(pos, () =>
        {
            // No ContinueAct: the step moves on by itself once DigHole calls back.
            canDo = true;
            ContinueBtn();

        }, targetbtn.width, targetbtn.height, 3, 0, string.Empty, true);
        yield return null;
    }
    IEnumerator HeroDetail(int index)
    {
        // Scrolls list item index into view, then removes the wrapper kept by the previous detail
        // step.
        HeroPanel.GetInstance().outCom.asList.ScrollToView(index, true, true);

        disposeBeforGuideCom();
        // Items 1 and 2 wait half a second before their positions are read.
        if (index == 1 || index == 2)
        {
            yield return new WaitForSeconds(0.5f);
        }
        GObject targetbtn = HeroPanel.GetInstance().outlist[index].asCom.GetChild("guideMask");
        Vector2 pos = targetbtn.TransformPoint(new Vector2(targetbtn.width / 2, targetbtn.height / 2), gcom);

        ShowNext(false);
        // Kept on screen until the next HeroDetail or TypingText(12) disposes it.
        current.overDispose = false;

        current.DigHole(pos, () =>
        {
            canDo = true;
            ContinueBtn();
        }, targetbtn.width, targetbtn.height, 4, 0, string.Empty, true);
        yield return null;
    }
    IEnumerator HeroHole()
    {
        GObject targetbtn = MainMenu.GetInstance().herobtn;
        Vector2 pos = targetbtn.TransformPoint(new Vector2(targetbtn.width / 2, targetbtn.height / 2), gcom);
        ShowNext(false);
        current.ContinueAct = () =>
        {
            // Opens the hero panel with arguments 0, true, true and then advances.
            HeroPanel.GetInstance().Open(0,true,true);

            ContinueBtn();
        };

        current.DigHole(pos, () =>
        {
            canDo = true;
        }, targetbtn.width * 1.5f, targetbtn.height * 1.5f, 8, 1);
        yield return null;
    }
    IEnumerator QuickHoleText()
    {
        // Removes the wrapper kept by TimeHole.
        disposeBeforGuideCom();
        TrainDetailPanel.GetInstance().quickbtn.text = "免费";
        GObject targetbtn = TrainDetailPanel.GetInstance().quickbtn;
        Vector2 pos = targetbtn.TransformPoint(new Vector2(targetbtn.width / 2, targetbtn.height / 2), gcom);

        ShowNext(false);
        current.ContinueAct = () =>
        {

            // Hides the guide, then saves the advanced pageindex for slot 0 and releases guide
            // control before the quick-train call, so TypingText(5) runs on the next show.
            Show(false);
            pageindex++;
            GameManager.savedata.SetGuideStep(0, pageindex);
            UIControlG.IsOnGuideControl = false;
            TrainDetailPanel.GetInstance().QuickBtnAction(true);

        };

        current.DigHole(pos, () =>
        {
            canDo = true;
        }, targetbtn.width * 1.5f, targetbtn.height * 1.5f, 8, 1);
        yield return null;
    }

    IEnumerator TimeHole()
    {
        GObject targetbtn = TrainDetailPanel.GetInstance().gcom.GetChild("maskPos");
        Vector2 pos = targetbtn.TransformPoint(new Vector2(targetbtn.width / 2, targetbtn.height / 2), gcom);

        ShowNext(false);
        // Kept after ContinueBtn; QuickHoleText disposes it.
        current.overDispose = false;

        current.DigHole(pos, () =>
        {
            // Advances by itself three seconds after DigHole calls back, through WaitContinue.
            mono.StartCoroutine(WaitContinue());

        }, targetbtn.width, targetbtn.height, 8, 0, string.Empty, true);
        yield return null;

    }
    IEnumerator WaitContinue()
    {
        // After three seconds it allows taps and moves on without player input.
        yield return new WaitForSeconds(3);
        canDo = true;
        ContinueBtn();
    }

    //新手引导-选择唯一一个英雄，并关闭选择界面
    IEnumerator ChooseHeroHoleText()
    {

        // Unlike the Guide02 step there is no one-second wait, and ContinueBtn runs directly after
        // the pick.
        GObject targetbtn = ChooseHeroPanel.GetInstance().btnlist[0].gcom;
        Vector2 pos = targetbtn.TransformPoint(new Vector2(targetbtn.width / 2, targetbtn.height / 2), gcom);

        ShowNext(false);
        current.ContinueAct = () =>
        {
            current.gcom.visible = false;
            ChooseHeroPanel.GetInstance().btnlist[0].OnClick();
            
            ContinueBtn();
        };

        current.DigHole(pos, () =>
        {
            canDo = true;
        }, targetbtn.width * 1.5f, targetbtn.height * 1.5f, 16, 1);
        yield return null;
    }
    IEnumerator TrainHole()
    {
        // Puts id 0 in the first training save, when one exists, before the training panel is
        // opened.
        if (GameManager.savedata.GetTrainSave(0) != null)
        {
            GameManager.savedata.GetTrainSave(0).id = 0;
        }
        //先点击训练按钮
        GObject targetbtn = MainMenu.GetInstance().trainbtn;
        Vector2 pos = targetbtn.TransformPoint(new Vector2(targetbtn.width / 2, targetbtn.height / 2), gcom);

        ShowNext(false);
        current.ContinueAct = () =>
        {

            //点击训练按钮
            MainMenu.GetInstance().TrainBtn();
            //上锁
            TrainPanel.GetInstance().posList[0].Lock();
            // Moves past this step and hides the guide; UnlockTrainHole runs when it is shown
            // again and unlocks the slot locked here.
            pageindex++;
            Show(false);
        };

        current.DigHole(pos, () =>
        {
            canDo = true;
        }, targetbtn.width * 1.5f, targetbtn.height * 1.5f, 8, 1);
        yield return null;
    }

    IEnumerator UseTrainHoleText()
    {
        //训练使用位置
        GObject targetbtn = TrainPanel.GetInstance().posList[0].gcom.GetChild("n14");
        // Targets the slot's "n14" child.
        Vector2 pos = targetbtn.TransformPoint(new Vector2(targetbtn.width / 2, targetbtn.height / 2), gcom);

        ShowNext(false);
        current.ContinueAct = () =>
        {
            TrainPanel.GetInstance().posList[0].OnClick();

            ContinueBtn();
        };

        current.DigHole(pos, () =>
        {
            canDo = true;
        }, targetbtn.width * 1.5f, targetbtn.height * 1.5f, 8, 1);
        yield return null;
    }

    IEnumerator UnlockTrainHole()
    {
        // Gives the first slot's "diamond" label a fixed text while the guide points at it.
        TrainPanel.GetInstance().posList[0].gcom.GetChild("diamond").text = "免费";
        GObject targetbtn = TrainPanel.GetInstance().posList[0].gcom;
        Vector2 pos = targetbtn.TransformPoint(new Vector2(targetbtn.width / 2, targetbtn.height / 2), gcom);
        ShowNext(false);
        current.ContinueAct = () =>
        {

            pageindex++;
            UIControlG.IsOnGuideControl = false;
            // Releases guide control and sets waitNotice before unlocking, then hides the guide.
            waitNotice = true;
            TrainPanel.GetInstance().posList[0].Unlock();
            Show(false);
        };

        current.DigHole(pos, () =>
        {
            // The hole is sized to the slot itself, 1.02 times its width and 1.01 times its
            // height.
            canDo = true;
        }, targetbtn.width * 1.02f, targetbtn.height * 1.01f, 3, 1,string.Empty,true);
         // The hand points at the "n14" child rather than at the slot's centre.
         targetbtn = TrainPanel.GetInstance().posList[0].gcom.GetChild("n14");
         current.SetHandPos(targetbtn);
        yield return null;
    }
    public override void Show(bool b)
    {
        // Built on first use or when gcom or transform is null, from the "guide03" object of the
        // guide package.
        if (gcom == null || transform == null)
        {
            UIPackage.AddPackage("ui/guide");
            GComponent gcom1 = UIPackage.CreateObject("guide", "guide03").asCom;
            GRoot.inst.AddChild(gcom1);
            Init(gcom1);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
            gcom1.sortingOrder = 400;
        }
        base.Show(b);

		if (b)
		{
			// Resumes at the larger of pageindex and the saved step for slot 0.
			if(pageindex > GameManager.savedata.account.guidestep[0]){
				StartAt(pageindex);
			}
			else{
				StartAt(GameManager.savedata.account.guidestep[0]);
			}

		} else {
			// Hiding disposes the guide component after base.Show(false).
			Dispose();
		}
    }
}

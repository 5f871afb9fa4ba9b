/*
 * Runs a scripted tutorial as a list of coroutine steps, built once in Init and picked by
 * pageindex, which GuideBase advances. Most steps take the next GuideCom from the queue, dig a
 * hole over a control of another panel, and set ContinueAct to press that control when the player
 * taps it. Text steps show lines from the guide text list loaded with key 200. Some steps hide the
 * guide and hand control to the real panel, so the sequence resumes on the next Show(true). When
 * the list runs out, completion is saved for guide slot 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FairyGUI;
using System;

public class Guide02 : GuideBase
{
    /// <summary>
    /// Shared instance, created lazily by GetInstance on its first call.
    /// </summary>
    static Guide02 _instance;
    public Guide02() : base()
    {
    }
    public static Guide02 GetInstance()
    {
        if (_instance == null)
            _instance = new Guide02();

        return _instance;
    }

    public override void Init(GComponent c)
    {
        // Slot 0 must be set before base.Init, which reads guidestep at this slot to restore
        // pageindex and to hide the child components of steps already done.
        guideIndex = 0;
        base.Init(c);
        // The list is filled only while empty, so a later Init after Dispose reuses the same step
        // objects.
        if (myGuide.Count == 0)
        {
            //点击并打字
            myGuide.Add(TypingText(0));
            //出现出战mask
            myGuide.Add(PubHole());
            myGuide.Add(TypingText(1));


            myGuide.Add(GoPubHole());
            myGuide.Add(TypingText(2));
            //找到出战按键，进行点击
            myGuide.Add(BattleHoleText());


            myGuide.Add(LevelHoleText());

            myGuide.Add(TypingText(3));
            
            myGuide.Add(TeamHoleText());
            myGuide.Add(TypingText(4));

            myGuide.Add(ChooseEmptyHoleText());
            myGuide.Add(ChooseHeroHoleText());
            myGuide.Add(TypingText(5));
            myGuide.Add(GoBattleHoleText());
        }
        // TypingText indexes this list by its argument; an index at or past its end shows null
        // text.
        guideTextList = GameManager.localdata.GetGuideText(200);

    }

    public override void UpdateGuide(bool save)
    {
        // Past the last step, the guide hides, releases guide control, records value 3 for slot 0
        // and resets that slot's saved step to 0.
        if (pageindex >= myGuide.Count)
        {
            Show(false);
            guideOver = true;
            UIControlG.IsOnGuideControl = false;
            GameManager.savedata.SetGuide(0, 3);
            GameManager.savedata.SetGuideStep(0, 0);
            return;
        }
        else
        {
            // Only the first step started by this object is delayed through Wait, eight
            // end-of-frame yields, before it runs.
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
        // True lets a text step be continued by a tap at once, with no hole to wait for.
        ShowNext(true);
        if (index >= guideTextList.Count)
        {

            current.AddTypingEffect(null);

        }
        else
        {
            current.AddTypingEffect(guideTextList[index]);
        }
        // Text 2 follows the pub purchase: it closes any open pub panels and moves the main-menu
        // selection to the battle button that BattleHoleText highlights next.
        if(index == 2)
        {
            if (ShowPubPanel.GetInstance().gcom != null && ShowPubPanel.GetInstance().gcom.visible)
            {
                ShowPubPanel.GetInstance().Close();
            }
            if (PubPanel.GetInstance().gcom != null && PubPanel.GetInstance().gcom.visible)
            {
                PubPanel.GetInstance().Close();
            }
            MainMenu.GetInstance().control.ChangeChooseBtn(MainMenu.GetInstance().battlebtn.displayObject.gameObject.GetComponent<TVBtnG>());
           
        }
        
        yield return null;
    }

    IEnumerator TeamHoleText()  //新手引导-点击队伍框
    {
         // Puts 0 in the first team slot before the team step is highlighted.
         GameManager.savedata.account.teamlist[0] = 0;
        
        
        GObject targetbtn = LevelDetailPanel.GetInstance().TeamBtn;
        // Button centre converted into the guide component's space, where DigHole places the hole.
        Vector2 pos = targetbtn.TransformPoint(new Vector2(targetbtn.width / 2, targetbtn.height / 2), gcom);

        // False keeps ContinueBtn and CloseBtn inert until DigHole calls back and sets canDo.
        ShowNext(false);
        current.ContinueAct = () =>
        {
            TeamPanel.GetInstance().Show(true);
            ContinueBtn();
        };

        current.DigHole(pos, () =>
        {
            // The hole is 1.5 times the button's width and height.
            canDo = true;
        }, targetbtn.width * 1.5f, targetbtn.height * 1.5f, 8, 1);
        yield return null;
    }


    IEnumerator ChooseEmptyHoleText()   //新手引导-选择英雄空位
    {

        // Targets the third slot of the team panel.
        GObject targetbtn = TeamPanel.GetInstance().btnlist[2].gcom;
        Vector2 pos = targetbtn.TransformPoint(new Vector2(targetbtn.width / 2, targetbtn.height / 2), gcom);
        ShowNext(false);
        current.ContinueAct = () =>
        {
            TeamPanel.GetInstance().btnlist[2].OnClick();
            ContinueBtn();
        };

        current.DigHole(pos, () =>
        {
            canDo = true;
        }, targetbtn.width * 1.5f, targetbtn.height * 1.5f, 4, 1);
        yield return null;
    }
        //新手引导-选择唯一一个英雄，并关闭选择界面
    IEnumerator ChooseHeroHoleText()
    {

        GObject targetbtn = ChooseHeroPanel.GetInstance().btnlist[0].gcom;
        Vector2 pos = targetbtn.TransformPoint(new Vector2(targetbtn.width / 2, targetbtn.height / 2), gcom);
        ShowNext(false);
        // The hole appears one second after the wrapper is shown; canDo stays false throughout.
        yield return new WaitForSeconds(1.0f);
        current.ContinueAct = () =>
        {
            // Hides the guide wrapper, picks the first hero, then leaves closing the team panel
            // and advancing to WaitClose.
            current.gcom.visible = false;

            ChooseHeroPanel.GetInstance().btnlist[0].OnClick();
            mono.StartCoroutine(WaitClose());
           
        };

        // No completion callback is passed, so canDo stays false from ShowNext until WaitClose
        // sets it just before calling ContinueBtn.
        current.DigHole(pos, null, targetbtn.width * 1.5f, targetbtn.height * 1.5f, 16, 1);
        yield return null;
    }
    IEnumerator WaitClose(){
        // One second after the hero is picked, the team panel closes and the guide moves on.
        yield return new WaitForSeconds(1.0f);
            canDo = true;
            TeamPanel.GetInstance().Close();
            ContinueBtn();
    }


    IEnumerator PubHole()
    {
        GObject targetbtn = MainMenu.GetInstance().pubbtn;
        Vector2 pos = targetbtn.TransformPoint(new Vector2(targetbtn.width / 2, targetbtn.height / 2), gcom);

        ShowNext(false);
        // Opens the pub, steps pageindex past this step itself and hides the guide instead of
        // calling ContinueBtn; TypingText(1) runs when the guide is next shown.
        current.ContinueAct = () =>
        {
            MainMenu.GetInstance().PubBtn();
            pageindex++;
            Show(false);
        };

        current.DigHole(pos, () =>
        {
            canDo = true;
        }, targetbtn.width, targetbtn.height, 3, 1);
        yield return null;
    }
    IEnumerator GoPubHole()
    {
        // Gives the diamond button a fixed label while the tutorial points at it.
        PubPanel.GetInstance().diamondBtn.text = "免费";
        GObject targetbtn = PubPanel.GetInstance().diamondBtn.asCom.GetChild("guideMask");
        Vector2 pos = targetbtn.TransformPoint(new Vector2(targetbtn.width / 2, targetbtn.height / 2), gcom);

        ShowNext(false);
        // Releases guide control and saves the advanced pageindex for slot 0 before the buy call,
        // so the guide resumes at TypingText(2) when shown again.
        current.ContinueAct = () =>
        {
            pageindex++;
            UIControlG.IsOnGuideControl = false;
            GameManager.savedata.SetGuideStep(0, pageindex);
            PubPanel.GetInstance().diamondBuy(true);
            Show(false);
        };

        current.DigHole(pos, () =>
        {
            canDo = true;
        }, targetbtn.width, targetbtn.height, 3, 1,string.Empty,true);
        // Places the pointing hand on the button's "n31" child rather than on the hole's centre.
        current.SetHandPos(PubPanel.GetInstance().diamondBtn.asCom.GetChild("n31"));
        yield return null;
    }

    IEnumerator BattleHoleText()
    {
        //降目标调整为出战文字
        GObject targetbtn = MainMenu.GetInstance().battlebtn;
        // The hole centre sits 20 units below the button's middle.
        Vector2 pos = targetbtn.TransformPoint(new Vector2(targetbtn.width / 2, targetbtn.height / 2 + 20), gcom);

        // Unlike the other hole steps this one passes true, so a tap counts before DigHole calls
        // back.
        ShowNext(true);
        current.ContinueAct = () =>
        {
            pageindex++;
            Show(false);
            MainMenu.GetInstance().BattleBtn();
        };

        current.DigHole(pos, () =>
        {
            canDo = true;
        }, targetbtn.width, targetbtn.height, -1, 1);
        yield return null;
    }



    IEnumerator LevelHoleText()
    {

        // Targets the second level on the first map page (level 2, the next after the tutorial).
        GObject targetbtn = ChooseLevelPanel.GetInstance().mapPageList[0].levelitemlist[1].gcom;
        Vector2 pos = targetbtn.TransformPoint(new Vector2(targetbtn.width / 2, targetbtn.height / 2), gcom);

        ShowNext(true);
        // Moves past this step and hides the guide before opening the level, so the next step
        // waits for the guide to be shown again.
        current.ContinueAct = () =>
        {
            pageindex++;
            Show(false);

            ChooseLevelPanel.GetInstance().mapPageList[0].levelitemlist[1].OnClick();
        };

        current.DigHole(pos, () =>
        {
            canDo = true;
        }, targetbtn.width, targetbtn.height, -1, 1);
        yield return null;
    }



    /// <summary>
    /// Last step: ContinueBtn pushes pageindex past the end, so UpdateGuide then saves completion
    /// and hides the guide.
    /// </summary>
    IEnumerator GoBattleHoleText()
    {
       
        GObject targetbtn = LevelDetailPanel.GetInstance().BattleBtn;
        Vector2 pos = targetbtn.TransformPoint(new Vector2(targetbtn.width / 2, targetbtn.height / 2), gcom);
        ShowNext(true);
        current.ContinueAct = () =>
        {
            LevelDetailPanel.GetInstance().toBattleBtn();
            BattlePreviewPanel.GetInstance().FightBtn();
			ContinueBtn();
        };

        current.DigHole(pos, () =>
        {
            canDo = true;
        }, targetbtn.width * 1.5f, targetbtn.height * 1.5f, -1, 1);
        yield return null;
    }





    public override void Show(bool b)
    {
        // Built on first use or when gcom or transform is null: loads the package, creates
        // "guide02", adds it to the root and runs Init before the full-screen and batching setup
        // that need gcom.
        if (gcom == null || transform == null)
        {
            UIPackage.AddPackage("ui/guide");
            GComponent gcom1 = UIPackage.CreateObject("guide", "guide02").asCom;
            GRoot.inst.AddChild(gcom1);
            Init(gcom1);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
            // Order 400 keeps the guide drawn above panels with lower sorting orders.
            gcom1.sortingOrder = 400;
        }
        base.Show(b);

		if (b)
		{
			// Resumes at the larger of the in-memory and saved step, e.g. pageindex 3 with saved
			// step 2 starts at 3.
			if(pageindex > GameManager.savedata.account.guidestep[0]){
				StartAt(pageindex);
			}
			else{
				StartAt(GameManager.savedata.account.guidestep[0]);
			}

		}
		else
		{
			// Hiding disposes the guide component after base.Show(false).
			Dispose();
		}
    }
}

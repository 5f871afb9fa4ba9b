/*
 * Scripted 16-step tutorial that walks the player through the treasure panel's purchase button,
 * the hero panel's equipment slot and the equipment panel's button. Init queues the step
 * coroutines into myGuide once and loads guide text set 1200. UpdateGuide runs the step at
 * pageindex, and past the last step it ends the guide and calls SetGuide(2, 3). Hole steps cut a
 * highlight around a control of another panel and set ContinueAct, which triggers that control and
 * then either advances through ContinueBtn or hides the guide and bumps pageindex so the real
 * panel takes over. Show resumes from the later of pageindex and the saved step for guide 2.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class GuideTreasure : GuideBase
{

	private static GuideTreasure _instance;

	public GuideTreasure () {
	}

	public static GuideTreasure GetInstance () {
		if (_instance == null) {
			_instance = new GuideTreasure ();
		}
		return 	_instance;
	}

	public override void Init (FairyGUI.GComponent c)
	{
		guideIndex = 2;
		base.Init (c);
		// The guard keeps the steps from being queued twice when Show rebuilds the component after
		// a Dispose.
		if (myGuide.Count == 0) {
			myGuide.Add (TypingText (0));
			myGuide.Add (TypingText (1));
			myGuide.Add (TreasureHole ());
			myGuide.Add (TypingText (2));
			myGuide.Add (GoTreasureHole ());
			myGuide.Add (TypingText (3));
			myGuide.Add (HeroHole ());
			myGuide.Add (EquipHole ());
			myGuide.Add (PutUpHole ());
			myGuide.Add (TypingText (4));
			myGuide.Add (EquipHoleSecond ());
			myGuide.Add (RightHole ());
			myGuide.Add (MaterialHole ());
			myGuide.Add (TypingText (5));
			myGuide.Add (LevelUpHole ());
			myGuide.Add (TypingText (6));
		}
		guideTextList = GameManager.localdata.GetGuideText (1200);
	}

	public override void UpdateGuide (bool save)
	{
		// On finishing, if the hero panel is visible, its c3 controller goes back to 0, undoing
		// the state 1 set by HeroHole, and the panel is refreshed.
		if (pageindex >= myGuide.Count) {
			Show (false);
			guideOver = true;
			UIControlG.IsOnGuideControl = false;
			GameManager.savedata.SetGuide (2, 3);
			if (HeroPanel.GetInstance ().gcom != null && HeroPanel.GetInstance ().gcom.visible) {
				HeroPanel.GetInstance ().SetControllerState ("c3", 0);
				HeroPanel.GetInstance ().Refresh (false, false);
			}
		} else {
			// Only the first step after opening is delayed through Wait.
			if (firstOpen) {
				firstOpen = false;
				mono.StartCoroutine (Wait (myGuide [pageindex]));
			} else {
				mono.StartCoroutine (myGuide [pageindex]);
			}
		}
		base.UpdateGuide (save);
	}

	IEnumerator TypingText(int index){
		ShowNext (true);
        // An index past the loaded text set types null instead of indexing out of range.
        if (index >= guideTextList.Count)
            current.AddTypingEffect(null, null);
        else
		    current.AddTypingEffect (guideTextList [index], null);
		// Text step 3 closes the pub and treasure panels if they are open and moves main menu
		// focus to the hero button, which HeroHole targets next.
		if(index == 3){
			if(ShowPubPanel.GetInstance().gcom != null && ShowPubPanel.GetInstance().gcom.visible){
				ShowPubPanel.GetInstance().Close();
			}
			if (TreasurePanel.GetInstance ().gcom != null && TreasurePanel.GetInstance ().gcom.visible) {
				TreasurePanel.GetInstance ().Close ();
			}
			MainMenu.GetInstance().control.ChangeChooseBtn(MainMenu.GetInstance().herobtn.displayObject.gameObject.GetComponent<TVBtnG>());
		}
		yield return null;
	}

	//第3步
	IEnumerator TreasureHole(){
		FairyGUI.GObject targetbtn = MainMenu.GetInstance().treasurebtn;
		// The hole centre is the button's midpoint moved 20 units down, in the guide component's
		// coordinates; the other steps use the plain midpoint.
		Vector2 pos = targetbtn.TransformPoint(new Vector2(targetbtn.width/2,targetbtn.height/2 + 20),gcom);
		ShowNext(false);
		// Opens the treasure panel and hides the guide with pageindex already advanced, so the
		// next Show resumes at the following text step.
		current.ContinueAct = delegate {
			MainMenu.GetInstance().TreasureBtn();
			pageindex++;
			Show(false);
		};
		// canDo becomes true only in this DigHole callback.
		current.DigHole (pos, delegate {
			canDo = true;
		},targetbtn.width,targetbtn.height,4,1);
		yield return null;
	}

	IEnumerator GoTreasureHole(){
		// Labels the purchase button as free, places the hole over its guideMask child and puts
		// the hand on n31.
		TreasurePanel.GetInstance ().diamondBtn.text = "免费";
		FairyGUI.GObject targetbtn = TreasurePanel.GetInstance().diamondBtn.asCom.GetChild("guideMask");
		Vector2 pos = targetbtn.TransformPoint(new Vector2(targetbtn.width/2,targetbtn.height/2),gcom);
		ShowNext(false);
		// The advanced step is saved before the purchase runs, so a reopened guide resumes after
		// it.
		current.ContinueAct = delegate {
			UIControlG.IsOnGuideControl = false;
			pageindex++;
			GameManager.savedata.SetGuideStep(2,pageindex);
			Show(false);
			TreasurePanel.GetInstance().diamondBuy(true);
		};
		current.DigHole (pos, delegate {
			canDo = true;
		},targetbtn.width,targetbtn.height,3,1,string.Empty,true);
		current.SetHandPos(TreasurePanel.GetInstance().diamondBtn.asCom.GetChild("n31"));
		yield return null;
	}

	IEnumerator HeroHole(){
		GameManager.savedata.GetEquipSave (8).host = 0;
		FairyGUI.GObject targetbtn = MainMenu.GetInstance().herobtn;
		Vector2 pos = targetbtn.TransformPoint(new Vector2(targetbtn.width/2,targetbtn.height/2),gcom);
		ShowNext(false);
		// Opens the hero panel, sets its c3 state to 1 and moves on through ContinueBtn without
		// hiding the guide.
		current.ContinueAct = delegate {
			HeroPanel.GetInstance().Open(108,true,true);
			HeroPanel.GetInstance().SetControllerState("c3",1);
			ContinueBtn();
		};
		current.DigHole (pos, delegate {
			canDo = true;
		},targetbtn.width * 1.5f,targetbtn.height * 1.5f,8,1);
		yield return null;
	}

	IEnumerator EquipHole(){
		// Waits for the end of the frame before reading the equip child of the hero panel opened
		// in the previous step.
		yield return new WaitForEndOfFrame();
		FairyGUI.GObject targetbtn = HeroPanel.GetInstance().equip.GetChild("equip");
		Vector2 pos = targetbtn.TransformPoint(new Vector2(targetbtn.width/2,targetbtn.height/2),gcom);
		ShowNext(false);
		current.ContinueAct = delegate {
			HeroPanel.GetInstance().ClickEquip();
			ContinueBtn();
		};
		// The width is used for both sides, which makes the hole square.
		current.DigHole (pos, delegate {
			canDo = true;
		},targetbtn.width * 1.5f,targetbtn.width * 1.5f,16,1);
		yield return null;
	}

	IEnumerator EquipHoleSecond(){
		FairyGUI.GObject targetbtn = HeroPanel.GetInstance().equip.GetChild("equip");
		Vector2 pos = targetbtn.TransformPoint(new Vector2(targetbtn.width/2,targetbtn.height/2),gcom);
		ShowNext(false);
		current.ContinueAct = delegate {
			HeroPanel.GetInstance().ClickEquip();
			Show(false);
			pageindex ++;
		};
		current.DigHole (pos, delegate {
			canDo = true;
		},targetbtn.width * 1.5f,targetbtn.width * 1.5f,8,1);
		yield return null;
	}

	IEnumerator PutUpHole(){
		// Targets the first item of the change-equipment list, which must exist when this step
		// runs.
		FairyGUI.GObject targetbtn = ChangeEquipPanel.GetInstance().equipitemlist[0].gcom;
		Vector2 pos = targetbtn.TransformPoint(new Vector2(targetbtn.width/2,targetbtn.height/2),gcom);
		ShowNext(false);
		// Guide control is released and the guide hides before the item is clicked, so the
		// equipment flow continues outside the guide.
		current.ContinueAct = delegate {
			UIControlG.IsOnGuideControl = false;
			pageindex ++;
			Show(false);
			ChangeEquipPanel.GetInstance().equipitemlist[0].onClick();
		};
		current.DigHole (pos, delegate {
			canDo = true;
		},targetbtn.width * 1.5f,targetbtn.height * 1.5f,8,1);
		yield return null;
	}

	IEnumerator RightHole(){
		FairyGUI.GObject targetbtn = DirChoosePanel.GetInstance().right;
		Vector2 pos = targetbtn.TransformPoint(new Vector2(targetbtn.width/2,targetbtn.height/2),gcom);
		ShowNext(false);
		// Both the right direction key and ContinueAct press the panel's right button, each gated
		// by canDo, so input before the hole is dug does nothing; nowBtn is cleared before
		// digging.
		current.control.rightAction = delegate {
			if(canDo){
				DirChoosePanel.GetInstance().RightBtn();
				ContinueBtn();
			}
		};
		current.ContinueAct = delegate {
			if(canDo){
				DirChoosePanel.GetInstance().RightBtn();
				ContinueBtn();
			}
		};
		current.control.nowBtn = null;
		current.DigHole (pos, delegate {
			canDo = true;
		},targetbtn.width * 1.5f,targetbtn.height * 1.5f,8,3,"按方向[color=#F75659]右键[/color]继续");
		yield return null;
	}

	IEnumerator MaterialHole(){
		FairyGUI.GObject targetbtn = EquipPanel.GetInstance().gcom.GetChild("n40");
		ShowNext(false);
		// The one-second wait lets the material area settle before the hole is measured; the step
		// then advances by itself once the hole is dug, without a tap.
		yield return new WaitForSeconds(1);
		Vector2 pos = targetbtn.TransformPoint(new Vector2(targetbtn.width/2,targetbtn.height/2),gcom);
		current.overDispose = false;
		current.DigHole (pos, delegate {
			canDo = true;
			ContinueBtn();
		},targetbtn.width * 1.5f,targetbtn.height * 2.2f,8,0);
		yield return null;
	}

	IEnumerator LevelUpHole(){
		disposeBeforGuideCom ();
		FairyGUI.GObject targetbtn = EquipPanel.GetInstance().button;
		Vector2 pos = targetbtn.TransformPoint(new Vector2(targetbtn.width/2,targetbtn.height/2),gcom);
		ShowNext(false);
		// Presses the equipment panel's button, hides the guide and already calls SetGuide(2, 3),
		// leaving only the final text step at pageindex 15.
		current.ContinueAct = delegate {
			EquipPanel.GetInstance().OnClick();
			Show(false);
			GameManager.savedata.SetGuide(2,3);
			pageindex ++;
		};
		// No dig callback is passed, so this step does not set canDo.
		current.DigHole (pos, null,targetbtn.width * 1.5f,targetbtn.height * 1.5f,8,1);
		yield return null;
	}

	public override void Show (bool b)
	{
		if (gcom == null || transform == null) {
			FairyGUI.UIPackage.AddPackage ("ui/guide");
			FairyGUI.GComponent c = FairyGUI.UIPackage.CreateObject ("guide", "guideTreasure").asCom;
			FairyGUI.GRoot.inst.AddChild (c);
			Init (c);
			gcom.fairyBatching = true;
			gcom.MakeFullScreen ();
			// Sorting order 400 draws the guide above components with a lower order.
			c.sortingOrder = 400;
		}
		base.Show (b);
		if (b) {
			// Resumes from whichever is further along: the in-memory pageindex or the saved step
			// for guide 2.
			if (pageindex > GameManager.savedata.account.guidestep [2])
				StartAt (pageindex);
			else
				StartAt (GameManager.savedata.account.guidestep [2]);
		} else {
			Dispose ();
		}
	}
}

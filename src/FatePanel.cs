/*
 * Singleton popup that describes one fate: its name, description, bonus text, condition text and a
 * row of icons for the heroes or the single equipment it involves. Show builds the component on
 * first use and disposes it when hidden. Refresh calls Show(true) before filling it, so it can be
 * called while the panel is closed.
 */
using System.Collections.Generic;
using UnityEngine;

public class FatePanel :GPanelBase{

	private static FatePanel _instance;
	FairyGUI.GList iconList;
	/// <summary>
	/// Icons added to iconList, kept so that Dispose and each Refresh can dispose them before the
	/// list is emptied.
	/// </summary>
	List<FairyGUI.GObject> objList = new List<FairyGUI.GObject>();

	public FatePanel(){}

	public static FatePanel GetInstance(){
		if (_instance == null) {
			_instance = new FatePanel ();
		}
		return 	_instance;
	}

	public override void Init (FairyGUI.GComponent c)
	{
		base.Init (c);
		var trans = c.displayObject.gameObject.AddComponent<ControlUITVG>();
		FairyGUI.GObject closeBtn = c.GetChild ("CloseBtn");
		closeBtn.onClick.Add(this.Close);
		trans.backBtn = UIManager.GetInstance ().AddTvBtnG (closeBtn);
		iconList = gcom.GetChild ("iconList").asList;
	}

	/// <summary>
	/// Disposes the tracked icons before the base disposes the panel itself.
	/// </summary>
	public override void Dispose ()
	{
		for (int i = 0; i < objList.Count; i++) {
			objList [i].Dispose ();
		}
		objList.Clear ();
		base.Dispose ();
	}

	public void Refresh(FateInfo info,bool isActive){
		Show (true);
		for (int i = 0; i < objList.Count; i++) {
			objList [i].Dispose ();
		}
		objList.Clear ();
		iconList.RemoveChildren ();
		// A null info leaves the panel shown, with an empty icon list and its texts unchanged.
		if (info != null) {
			gcom.visible = true;
			gcom.GetChild ("title").text = info.name;
			gcom.GetChild ("desDetail").text = info.des;
			gcom.GetChild ("add").text = info.GetAddText ();
			// A nonzero equip marks an equipment fate, whose condition text starts with the equip
			// label; otherwise the text starts with the own label. An inactive equipment condition
			// is wrapped in a grey color tag.
			if (info.equip != 0) {
				if (!isActive) {
					gcom.GetChild ("des").text = "装备 [color=#707070]" + info.GetDesByTest () + "[/color]";
				} else {
					gcom.GetChild ("des").text = "装备 " + info.GetDesByTest ();
				}
			} else {
				gcom.GetChild ("des").text = "拥有 " + info.GetDesByTest ();
			}
			// Inactive fates show the bonus in a green color tag and grayed out; active fates show
			// it plain.
			if (isActive) {
				gcom.GetChild ("add").text = info.GetAddText ();
				gcom.GetChild ("add").grayed = false;
			} else {
				gcom.GetChild ("add").text = "[color=#06B813]" + info.GetAddText () + "[/color]";
				gcom.GetChild ("add").grayed = true;
			}
			// Hero fates get one icon per hero id, grayed when the player has no save for that
			// hero. Equipment fates get a single icon, grayed when the fate is inactive.
			if (info.equip == 0) {
				for (int i = 0; i < info.herolist.Count; i++) {
					FairyGUI.GObject obj = FairyGUI.UIPackage.CreateObject ("Lib", "heroicon");
					objList.Add (iconList.AddChild (obj));
					HeroInfo heroinfo = GameManager.localdata.GetHeroInfo (info.herolist[i]);
					obj.asCom.GetController ("quality").selectedIndex = (int)heroinfo.quality;
					obj.icon = "ui://Lib/" + heroinfo.icon;
					obj.asCom.GetController ("c1").selectedIndex = 2;
					if(GameManager.savedata.GetHeroSave(info.herolist[i])!=null){
						obj.grayed = false;
					}else{
						obj.grayed = true;
					}
				}
			} else {
				//装备
				FairyGUI.GObject obj = FairyGUI.UIPackage.CreateObject ("Lib", "RewardPreview");
				objList.Add (iconList.AddChild (obj));
				EquipInfo equipinfo = GameManager.localdata.GetEquipInfo (info.equip);
				obj.asCom.GetController ("quality").selectedIndex = (int)equipinfo.quality;
				obj.icon = "ui://Lib/" + equipinfo.icon;
				if (isActive) {
					obj.grayed = false;
				} else {
					obj.grayed = true;
				}
			}
		}
	}

	/// <summary>
	/// Hiding disposes the component, so the next Show(true) builds it again and runs Init.
	/// </summary>
	public override void Show (bool b)
	{
		if (gcom == null || transform == null) {
			var c = FairyGUI.UIPackage.CreateObject ("hero", "FatePanel").asCom;
			FairyGUI.GRoot.inst.AddChild (c);
			Init (c);
			gcom.fairyBatching = true;
			gcom.MakeFullScreen ();
		}
		base.Show (b);
		if (b) {
			UIControlG.GetInstance().addUI(transform.gameObject);
		} else {
			UIControlG.GetInstance().closeUI(transform.gameObject);
			Dispose ();
		}
	}

}

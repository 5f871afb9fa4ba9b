/*
 * The note panel is built from the country package on first Show and again whenever the previous
 * one has been disposed. Both the corner close button and the bottom button call Close; closeAct
 * then unregisters the panel from UIControlG and disposes it.
 */
using UnityEngine;
using System.Collections.Generic;
using FairyGUI;
/// <summary>
/// Static note on the base (its mines, missions and fights) with two buttons that both close it.
/// </summary>
public class CountryNotePanel: GPanelBase{
	private static CountryNotePanel _instance;
	public static CountryNotePanel GetInstance(){
		if(_instance==null){
			_instance = new CountryNotePanel();
		}
		return _instance;
	}
	public override void Init(FairyGUI.GComponent c){
		base.Init(c);
		ControlUITVG control=c.displayObject.gameObject.AddComponent<ControlUITVG>();
		GObject closeObj=c.GetChild("CloseBtn");
		closeObj.onClick.Add(Close);
		control.backBtn=UIManager.GetInstance().AddTvBtnG(closeObj);
		GObject closeBtnObj=c.GetChild("button");
		closeBtnObj.onClick.Add(Close);
		List<TVBtnG> buttonslist=new List<TVBtnG>();
		buttonslist.Add(UIManager.GetInstance().AddTvBtnG(closeBtnObj));
		// Only the bottom button goes into the navigation table; the corner close button is
		// reachable as backBtn.
		control.refreshButtonsTable(buttonslist,1,1,0,0,0);
	}
	public override void Show(bool b)
	{
		if(gcom==null||transform==null){
			GComponent com=UIPackage.CreateObject("country","CountryNotePanel").asCom;
			GRoot.inst.AddChild(com);
			Init(com);
			gcom.fairyBatching=true;
			gcom.MakeFullScreen();
			closeAct=()=>{
				UIControlG.GetInstance().closeUI(transform.gameObject);
				Dispose();
			};
		}
		base.Show(b);
		if(b){
			UIControlG.GetInstance().addUI(transform.gameObject);
		}
	}
}

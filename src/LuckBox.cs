/*
 * One card of the six-card luck draw. Refresh records the slot state (-1 unopened, 0 bomb, above 0
 * a reward) and fills the face, and SetTurn flips the Card to match and marks collected rewards.
 * LeiAni plays the bomb, then hands key control back to LuckDrawPanel and reveals every card.
 * Clicks and TV focus are forwarded to the onclick and onchoose callbacks that the owner sets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FairyGUI;
using Spine.Unity;
using DG.Tweening;

public class LuckBox:GPanelBase {

    /// <summary>
    /// 1-based slot set by LuckDrawPanel; the save's stat is read at tvIndex - 1.
    /// </summary>
    public int tvIndex;
    public TVBtnG tvbtn;
    public System.Action onchoose;
	public System.Action onclick;

	public bool isOpen;//是否已经开过了
	public bool isBad;//这个是否是坏蛋
    public Reward reward;
    #region 构造函数
    GObject icon;
	GObject rewarditem;
	RewardItem item;
    public LuckBox()
    {

    }
    #endregion
    /// <summary>
    /// The private onChoose and onClick wrappers read the public callbacks at call time, so the
    /// owner may set them after Init.
    /// </summary>
    public override void Init(GComponent c)
    {
        base.Init(c);
		tvbtn=UIManager.GetInstance().AddTvBtnG(c);
		tvbtn.tvonchoose = onChoose;
		gcom.onClick.Add (onClick);
		faceobj = c.GetChild ("face");
		paiobj = c.GetChild ("pai");
		icon = paiobj.asCom.GetChild ("icon");
		rewarditem = faceobj.asCom.GetChild ("reward");
		fx = faceobj.asCom.GetChild ("fx");
		item = new RewardItem ();
		item.Init (rewarditem.asCom);
		card = new Card ();
		card.Init (c);
		card.SetPerspective ();

		// The bomb Spine object is shown through the face's "lei" graph and replayed by LeiAni.
		bomb = GameObject.Instantiate (Resources.Load<GameObject> ("sgry/ui/bomb"));
		bomb.transform.localScale = new Vector3 (80, 80, 80);
		GoWrapper wrapper = new GoWrapper (bomb);
		faceobj.asCom.GetChild ("lei").asGraph.SetNativeObject (wrapper);
		mono = transform.gameObject.AddComponent<MonoComponent> ();

    }
    #region 数据设置方法
	public void clear(){//清理盒子
		isBad = false;
		reward = null;
	}
    #endregion
    #region 动画方法
    public void Turn(){
		card.Turn ();
	}

	/// <summary>
	/// Blocks key input for the whole sequence; LeiAniAction re-enables it about 50 fixed updates
	/// later.
	/// </summary>
	public void LeiAni(){//炸开动画
		UIControlG.CanResponseKeyControlUITV = false;
		bomb.GetComponent<SkeletonAnimation> ().state.SetAnimation (0, "animation",false);
		mono.StartCoroutine (LeiAniAction ());
	}

	/// <summary>
	/// Waits 25 fixed updates for the bomb and shows the explosion in fx, then waits 25 more. After
	/// that it restores key control, focuses the draw panel's button controller and calls showall
	/// to reveal the remaining cards.
	/// </summary>
	IEnumerator LeiAniAction(){
		for (int i = 0; i < 25; i++) {
			yield return new WaitForFixedUpdate ();
		}
		// The explosion is its own object, so the bomb stays for the card's next LeiAni.
		GameObject explode = GameObject.Instantiate (Resources.Load<GameObject> ("sgry/fx/ui/2D_AirExplode_01"));
		explode.transform.localScale = new Vector3 (145, 145, 145);
		explode.transform.position = Vector3.zero;
		GoWrapper wrapper = new GoWrapper (explode);
		fx.asGraph.SetNativeObject (wrapper);
		fx.visible = true;
		for (int i = 0; i < 25; i++) {
			yield return new WaitForFixedUpdate ();
		}

		UIControlG.CanResponseKeyControlUITV = true;
		UIControlG.GetInstance().changeUIInPanel (LuckDrawPanel.GetInstance ().btncontrol.gameObject);
		LuckDrawPanel.GetInstance ().bg.visible = true;
		LuckDrawPanel.GetInstance ().TipsText.text = "下次再来挑战吧！";
		LuckDrawPanel.GetInstance ().showall ();
	}

	Card card;

	/// <summary>
	/// 设置卡片翻转情况
	/// </summary>
	/// <param name="_stat">Stat.</param>
	public void SetTurn(int _stat,System.Action<bool> act=null,bool get=true,bool ani=true){
		// A callback or ani requests the animated DoOpen; otherwise SetOpen switches instantly.
		// State -1 leaves the card face down, and any other state turns it face up.
		if (act != null || ani) {
			if (_stat == -1) {
				card.DoOpen (false,act);
			} else {
				card.DoOpen (true,act);
			}
		} else {
			if (_stat == -1) {
				card.SetOpen (false);
			} else {
				card.SetOpen (true);
			}
		}
		// isOpen and isBad come from Refresh, so Refresh must run first; with get true, an opened
		// reward card sets the reward's c4 to 1.
		if (get == true) {
			if (isOpen) {
                if (!isBad)
                {
                    rewarditem.asCom.GetController("c4").selectedIndex = 1;
                }
			}
		}
	}

	GObject faceobj;
	GObject paiobj;
	GObject fx;
	GameObject bomb;

    MonoComponent mono;

	/// <summary>
	/// 刷新界面
	/// </summary>
	/// <param name="_stat">根据抽牌信息来刷新界面</param>
	public void Refresh(int _stat,Reward _reward){
		reward = _reward;
		if (_stat == -1) {
			isOpen = false;
			isBad = false;
		} else if (_stat == 0) {
			isOpen = true;
			isBad = true;
            rewarditem.visible = false;
			faceobj.asCom.GetController ("c1").selectedIndex = 1;
        } else {
			isOpen = true;
			isBad = false;
			rewarditem.visible = true;
			faceobj.asCom.GetController ("c1").selectedIndex = 0;
            item.Refresh(reward,2);
			faceobj.asCom.GetChild ("title").text = reward.GetName ();
			faceobj.asCom.GetController ("quality").selectedIndex =(int) reward.GetQuality ();
		}
    }
    #endregion
    #region 事件相关方法
    void onChoose(){
        if (onchoose != null)
            onchoose();
    }
	void onClick(){
        if (onclick != null)
            onclick();
	}
    #endregion
}

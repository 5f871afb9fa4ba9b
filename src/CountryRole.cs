/*
 * Drives one animated figure on the country screen. Init binds a Spine skeleton and hooks Update
 * to a per-frame MonoComponent callback. Update advances a timer that, depending on the role type,
 * either wanders the figure along x or shows a speech bubble at intervals. Talk creates that
 * bubble, and Update keeps it pinned to the skeleton's hp child.
 */
using UnityEngine;
using FairyGUI;
using System;


public enum CountryRoleType{
HEROMOVE,HEROSTAND,SOLDIERMOVE,HEROATTACK,SOLDIERATTACK,SOLDIERBAD
}

public class CountryRole {
	GGraph graph;
	public int heroid;
	float counting;
	Vector3 targetpos;
	public SkeletonAnimation skeleton;
	GComponent talkCom;
	CountryRoleType type;
	/// <summary>
	/// Seconds to wait before the next action. The first delay is 5 unless Init picks another one
	/// for the role type.
	/// </summary>
	float targetcounting=5;
	public CountryRole(){
	}


	public void Init(GGraph g,int id,CountryRoleType t,SkeletonAnimation s){
		graph = g;
		heroid = id;
		type = t;
		skeleton=s;
		// Update only runs once this callback is attached, so a role does nothing until Init is
		// called.
		MonoComponent mono=skeleton.gameObject.AddComponent<MonoComponent>();
		mono.OnUpdate=Update;
		switch(t){
		case CountryRoleType.HEROATTACK:
			skeleton.skeleton.flipX=true;
			targetcounting=12;
			break;
		case CountryRoleType.SOLDIERATTACK:
			skeleton.skeleton.flipX=true;
			targetcounting=15;
			break;
		case CountryRoleType.SOLDIERBAD:
			targetcounting=8;
			break;
		}
	}
	void Update(){
		if(talkCom!=null&&
			talkCom.displayObject.gameObject){
			// The gameObject test stops tracking once the bubble's Unity object has been destroyed
			// after its display time.
			talkCom.position=UIControlG.GetInstance().UIToUIPoint(skeleton.transform.FindChild("hp").position,MainMenu.GetInstance().gcom);
		}
		counting+=Time.deltaTime;
		switch(type){
		case CountryRoleType.HEROMOVE:
		case CountryRoleType.SOLDIERMOVE:
			MoveToTarget();
			if(counting>=targetcounting){
				counting=0;
				// When an interval elapses, there is a 30% chance of choosing a new x in
				// -200..199. A pick within 50 units of the current x is dropped: at x 30, a pick
				// of 60 keeps the old target.
				if(UnityEngine.Random.Range(0,100)<30){
					Vector3 newpos=new Vector3(UnityEngine.Random.Range(-200,200),0,0);
					if(Mathf.Abs(newpos.x-skeleton.transform.localPosition.x)>50){
						targetpos=newpos;
					}
				}
				// The next interval is re-rolled whether or not the target changed.
				targetcounting=UnityEngine.Random.Range(6f,15f);
			}

			break;
		case CountryRoleType.HEROSTAND:
			if(counting>=targetcounting){
				Talk("誓死守卫主公府！",3);
				counting=0;
				targetcounting=15;
			}
			break;
		case CountryRoleType.HEROATTACK:
			if(counting>=targetcounting){
				Talk("从哪来就回哪去！",3);
				SetAniamtion("attack4",true,false);
				// Queues idle after the one-shot attack, delayed by that attack's duration, so the
				// hero settles back into idle.
				skeleton.state.AddAnimation(0, "idle", true, skeleton.skeleton.data.FindAnimation("attack4").duration);
				counting=0;
				targetcounting=20;
			}
			break;
		case CountryRoleType.SOLDIERATTACK:
			if(counting>=targetcounting){
				Talk("这里不欢迎你",3);
				counting=0;
				targetcounting=20;
			}
			break;
		case CountryRoleType.SOLDIERBAD:
			if(counting>=targetcounting){
				Talk("让我进去瞧瞧",3);
				counting=0;
				targetcounting=20;
			}
			break;	
		}
	}
	public void Dispose(){
		graph.Dispose();
	}
	/// <summary>
	/// Soldier types use the talk02 bubble and heroes use talk01. The bubble is parented to
	/// CountryPanel and handed to WaitDispose with sec. It is kept in talkCom so Update can follow
	/// the skeleton.
	/// </summary>
	public void Talk(string s,float sec){
		string talkt="talk01";
		if(type==CountryRoleType.SOLDIERATTACK||type==CountryRoleType.SOLDIERBAD||type==CountryRoleType.SOLDIERMOVE){
			talkt="talk02";
		}
		GObject talk=UIPackage.CreateObject("Lib",talkt);
		CountryPanel.GetInstance().gcom.AddChild(talk);
		talk.text=s;
		talk.displayObject.gameObject.AddComponent<WaitDispose>().StartDispose(talk,sec);
		talkCom=talk.asCom;
		talkCom.position=UIControlG.GetInstance().UIToUIPoint(skeleton.transform.FindChild("hp").position,MainMenu.GetInstance().gcom);

	}
	/// <summary>
	/// Walks at 50 units per second toward targetpos and flips to face the move direction. Within 1
	/// unit it stops and swaps run for idle. targetpos starts at the origin, so a new mover first
	/// heads for x 0.
	/// </summary>
	bool MoveToTarget(){
		if(Vector2.Distance(skeleton.transform.localPosition,targetpos)<1){
			if(skeleton.state.GetCurrent(0).animation.name=="run"){
			SetAniamtion("idle",true,true);
			}
			return true;
		}
		Vector3 dir=(targetpos-skeleton.transform.localPosition).normalized;
		if(dir.x>0){
			skeleton.skeleton.flipX=false;
		}else{
			skeleton.skeleton.flipX=true;
		}
		skeleton.transform.localPosition+=dir*50*Time.deltaTime;
		SetAniamtion("run",false,true);

		return false;
	}
	public void SetAniamtion(string n,bool r,bool l){
		// The animation is set only when it differs or r forces a restart, so calling run every
		// frame does not reset it. l sets looping.
		if(skeleton.state.GetCurrent(0).animation.name!=n||r){
			skeleton.state.SetAnimation(0, n, l);
		}
	}

}

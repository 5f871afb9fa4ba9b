/*
 * Draws one team slot: either a regular position from one to six or a special position above six.
 * Refresh works out the slot's hero from the save data, sets the lock, red-point, filled and
 * quality controllers, and puts a skeleton model of the hero and its soldiers into the slot's
 * graphs. Clicks and TV focus are passed to the shared TeamPanel, which uses posid to tell which
 * slot acted.
 */
using UnityEngine;
using System.Collections.Generic;
using FairyGUI;

public class TeamBtn : GPanelBase {
    /// <summary>
    /// Positions 1 to 6 index account.teamlist at posid - 1; higher positions map to special hero
    /// save posid - 6.
    /// </summary>
    public int posid = 0;
    public int heroid = 0;
    /// <summary>
    /// Graph children of the "soldier" group, in display order, used as soldier model slots.
    /// </summary>
    private List<GGraph> soldiergrahlist = new List<GGraph>();

    public TeamBtn() {

    }

    public override void Init(GComponent c) {
        base.Init(c);
        TVBtnG btn = c.displayObject.gameObject.GetComponent<TVBtnG>();
        if (btn != null) {
            // When a TVBtnG is present, TV focus calls OnChoose, so the detail panel can follow
            // focus as well as clicks.
            btn.tvonchoose = OnChoose;
        }
        c.onClick.Add(OnClick);
        GGroup heroobj = c.GetChild("soldier").asGroup;
        GObject[] grahobjlist = c.GetChildren();
        for (int i = 0; i < grahobjlist.Length; i++) {
            if (grahobjlist[i].group == heroobj) {
                soldiergrahlist.Add(grahobjlist[i].asGraph);
            }
        }
    }

    public void Refresh(bool redPoint = false) {
        // Special slots never show soldiers.
        if (posid > 6) {
            gcom.GetChild("soldier").visible = false;
            // While guide flag 1 is zero, the slot shows lock state 1 and keeps its previous
            // heroid.
            if (GameManager.savedata.account.guide[1] == 0) {
                SetControllerState("lock", 1);
            } else {
                SetControllerState("lock", 0);
                // A missing save gives lock state 2 with no red point; a save that is off gives a
                // red point and an empty slot; a save that is on takes its hero from the save's
                // step.
                SpecialHeroSave sp = GameManager.savedata.GetSpecialHeroSave(posid - 6);
                if (sp == null || !sp.on) {
                    heroid = 0;
                    if (sp != null) {
                        SetControllerState("redpoint", 1);
                    } else {
                        SetControllerState("redpoint", 0);
                        SetControllerState("lock", 2);
                    }
                } else {
                    heroid = GameManager.GetInstance().GetSpecialHeroID(sp.step);
                }
            }
        } else {
            heroid = GameManager.savedata.account.teamlist[posid - 1];
            // An empty slot shows a red point only when the caller asks for one and guide stage 0
            // is past 4.
            if (redPoint && heroid == 0 && GameManager.savedata.account.guide[0] > 4) {
                SetControllerState("redpoint", 1);
            } else {
                SetControllerState("redpoint", 0);
            }
        }

        if (heroid == 0) {
            SetControllerState("c1", 0);
            SetControllerState("c2", 0);
        } else {
            // A filled slot never shows a red point, whatever the branch above chose.
            SetControllerState("redpoint", 0);
            SetControllerState("c1", 1);
            HeroInfo hero = GameManager.localdata.GetHeroInfo(heroid);
            gcom.GetChild("heroName").asTextField.text = hero.name;
            SetControllerState("c2", (int)hero.quality);
            GObject icon = gcom.GetChild("icon");
            // The prefab path is built from the hero id; only the "skeleton" child is wrapped and
            // scaled, 100 for special slots and 80 for regular ones.
            GameObject actor = (GameObject)GameObject.Instantiate(Resources.Load("sgry/hero0" + heroid));
            SkeletonAnimation anim = actor.transform.FindChild("skeleton").GetComponent<SkeletonAnimation>();
            if (posid > 6) {
                anim.transform.localScale = new Vector3(100f, 100f, 100f);
            } else {
                anim.transform.localScale = new Vector3(80f, 80f, 80f);
            }
            GoWrapper wrap = new GoWrapper(anim.gameObject);
            // The graph's previous model is disposed before the new one goes in, so each refresh
            // replaces the model rather than stacking another.
            if (icon.displayObject != null) {
                icon.displayObject.Dispose();
            }
            icon.asGraph.SetNativeObject(wrap);
            // Once its skeleton child has been wrapped, the instantiated root is destroyed.
            GameObject.Destroy(actor);

            if (posid <= 6) {
                // With a soldiercount of 3 and five graphs, graphs 0 to 2 get soldier models and
                // graphs 3 and 4 are hidden.
                for (int i = 0; i < soldiergrahlist.Count; i++) {
                    if (i < hero.soldiercount) {
                        soldiergrahlist[i].visible = true;
                        actor = (GameObject)GameObject.Instantiate(Resources.Load("sgry/soldier0" + hero.soldierid));
                        anim = actor.transform.FindChild("skeleton").GetComponent<SkeletonAnimation>();
                        anim.transform.localScale = new Vector3(100f, 100f, 100f);
                        wrap = new GoWrapper(anim.gameObject);
                        if (soldiergrahlist[i].displayObject != null) {
                            soldiergrahlist[i].displayObject.Dispose();
                        }
                        soldiergrahlist[i].SetNativeObject(wrap);
                        GameObject.Destroy(actor);

                    } else {
                        soldiergrahlist[i].visible = false;
                    }
                }
            }
        }
    }

    private void OnChoose() {
        // Special slots clear the detail panel with 0 rather than show their hero.
        if (posid > 6) {
            TeamPanel.GetInstance().RefreshAttribute(0);
        } else {
            TeamPanel.GetInstance().RefreshAttribute(heroid);
        }
    }

    public void OnClick() {
        TeamPanel.GetInstance().OnClick(posid);
    }
}

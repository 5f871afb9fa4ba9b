/*
 * Shows a special city on the country map from a CountrySpecialFightSave as two Spine enemy
 * figures with speech bubbles. Refresh stops both coroutines, hides the city when the save is null
 * or bad, and otherwise places figures and texts by the info's type. StartAni then runs looping
 * coroutines on CountryFightPanel's mono. Type 1 alternates two bubbles, type 2 shows one, and
 * other types add a repeating attack animation, so the figures and bubbles set by Refresh must
 * exist first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FairyGUI;
using DG.Tweening;
using LitJson;

public class SpecialCity : CityBase
{
    private Coroutine aniCor;
    private Coroutine attackCor1;

    private GObject talk1;
    private GObject talk2;
    private SkeletonAnimation sk1;
    private SkeletonAnimation sk2;

    private int roleIndex1;
    private int roleIndex2;


    /// <summary>
    /// citytype 1 makes GetSave return specialfightsave.
    /// </summary>
    public SpecialCity()
    {
        citytype = 1;
    }

    // Use this for initialization
    public override void Init(GComponent c)
    {
        base.Init(c);
        tvbtn = UIManager.GetInstance().AddTvBtnG(c);
        tvbtn.tvonchoose = onChoose;
        this.gcom.onClick.Add(this.onClick);
        talk1 = c.GetChild("talk1");
        talk2 = c.GetChild("talk2");
    }
    
    /// <summary>
    /// Stops each coroutine on the same mono that started it and nulls the handle, so StartAni's
    /// null check allows a restart.
    /// </summary>
    void StopAni()
    {
        if (aniCor != null)
        {
            CountryFightPanel.GetInstance().mono.StopCoroutine(aniCor);
            aniCor = null;
        }

        if (attackCor1 != null)
        {
            CountryFightPanel.GetInstance().mono.StopCoroutine(attackCor1);
            attackCor1 = null;
        }
    }

    public void Refresh(CountrySpecialFightSave _save)
    {
        specialfightsave = _save;
        StopAni();
        // A null save or a positive bad hides the city and its point; the coroutines were already
        // stopped above.
        if (specialfightsave == null||specialfightsave.bad>0)
        {
            gcom.visible = false;
            if (point != null)
            {
                point.visible = false;
            }
            return;
        }
        else
        {
            gcom.visible = true;
            if (point != null)
            {
                point.visible = true;
                point.asCom.GetController("c1").selectedIndex = 2;
            }
        }
        // c2 takes type minus one, so type 2 gives state 1; type 2 away from position 4 overrides
        // this with 3 below.
        SetControllerState("c2", specialfightsave.GetInfo().type-1);



        talk1.visible = false;
        talk2.visible = false;


        // Type 1 shows two Huangjin figures with independently random models; type 2 shows one
        // captain, on the left only at position 4.
        if (specialfightsave.GetInfo().type == 1)
        {
            ShowHuangjin(true,-1);
            ShowHuangjin(false, -1);
            talk1.text = "[color=#5B3007]此路是我开！[/color]";
            talk2.text = "[color=#5B3007]此树是我栽！[/color]";
        }
        else if (specialfightsave.GetInfo().type == 2)
        {
            if (specialfightsave.specialcityPositionID == 4)
            {
                ShowCaptine(true, -1);
            }
            else
            {
                ShowCaptine(false, -1);
                SetControllerState("c2", 3);
            }
            talk1.text = "[color=#5B3007]快把门打开！[/color]";
        }
        else
        {
            // Other types choose a Huangjin or captain pair by coin flip. The second figure gets
            // the first one's model index, so both sides show the same model.
            if (UnityEngine.Random.Range(0,2)==0)
            {
                int left=ShowHuangjin(true,-1);
                ShowHuangjin(false,left);
            }
            else
            {
                int left = ShowCaptine(false,-1);
                ShowCaptine(true,left);
            }
            talk1.text = "[color=#5B3007]交出粮草！[/color]";
            talk2.text = "[color=#5B3007]交出粮草！[/color]";


        }
        
    }

    /// <summary>
    /// Does nothing while an animation runs or while the save is flagged isNew; specialfightsave
    /// must already be set by Refresh. Only the other types start attackCor1.
    /// </summary>
    public void StartAni()
    {
        if (aniCor != null)
        {
            return;
        }
        
        if (!this.specialfightsave.isNew)
        {
            if (specialfightsave.GetInfo().type == 1)
            {
                aniCor = CountryFightPanel.GetInstance().mono.StartCoroutine(TypeOneAni());
            }
            else if (specialfightsave.GetInfo().type == 2)
            {
                aniCor = CountryFightPanel.GetInstance().mono.StartCoroutine(TypeTwoAni());
            }
            else
            {
                attackCor1 = CountryFightPanel.GetInstance().mono.StartCoroutine(Attack());
                aniCor = CountryFightPanel.GetInstance().mono.StartCoroutine(TypeThreeAni());
            }
        }


    }

    public int ShowHuangjin(bool isLeft, int mustID)
    {
        if (isLeft)
        {
            return ShowEnemy("hero1", true, true,mustID);
        }
        else
        {
            return ShowEnemy("hero2", false, true,mustID);
        }
        
    }

    public int ShowCaptine(bool isLeft,int mustID)
    {
        if (isLeft)
        {            
            return ShowEnemy("hero1", true, false, mustID);
        }
        else
        {            
            return ShowEnemy("hero2", false, false, mustID);
        }
    }
    

    /// <summary>
    /// Disposes the holder's old display object, then loads the prefab at path plus a model index.
    /// A mustID of -1 picks at random: 1 or 2 when citytype is 3, else 1 to 5. Any other mustID is
    /// used as given. For example, a Huangjin with index 3 loads "sgry/hero0803". The index is
    /// returned and stored for the attack animation names.
    /// </summary>
    int ShowEnemy(string graphName, bool left, bool isHuangjin,int mustID)
    {
        if (gcom.GetChild(graphName).displayObject != null)
        {
            gcom.GetChild(graphName).displayObject.Dispose();
        }

        GameObject temp = null;
        string path = null;
        if (isHuangjin)
        {
            path = "sgry/hero080";
        }
        else
        {
            path = "sgry/hero050";
        }
        int randomhuangjinindex = 1;
        if (mustID == -1)
        {
            if (citytype == 3)
            {
                if (UnityEngine.Random.Range(0, 2) == 0)
                {
                    randomhuangjinindex = 2;
                }
            }
            else
            {
                randomhuangjinindex = UnityEngine.Random.Range(1, 6);
            }
        }
        else
        {
            randomhuangjinindex = mustID;
        }
        
        if (left)
        {
            roleIndex1 = randomhuangjinindex;
            temp = (GameObject)GameObject.Instantiate(Resources.Load<GameObject>(path + roleIndex1));
        }
        else
        {
            roleIndex2 = randomhuangjinindex;
            temp = (GameObject)GameObject.Instantiate(Resources.Load<GameObject>(path + roleIndex2));
        }


        // The right figure gets a negative x scale, mirroring it toward the left one. Only the
        // SkeletonAnimation child is handed to the wrapper; the instantiated root is destroyed
        // after that.
        if (left)
        {
            sk1 = temp.GetComponentInChildren<SkeletonAnimation>();

            sk1.transform.localScale = new Vector3(50, 50, 50);

            gcom.GetChild(graphName).asGraph.SetNativeObject(new GoWrapper(sk1.gameObject));

        }
        else
        {
            sk2 = temp.GetComponentInChildren<SkeletonAnimation>();

            sk2.transform.localScale = new Vector3(-50, 50, 50);
            gcom.GetChild(graphName).asGraph.SetNativeObject(new GoWrapper(sk2.gameObject));
        }

        GameObject.Destroy(temp);
        if (left)
        {
            return roleIndex1;
        }
        else
        {
            return roleIndex2;
        }
    }

    /// <summary>
    /// Every 2 or 2.5 seconds, if both skeletons exist, plays each figure's attack1 plus index plus
    /// _1 once and queues a looping idle after that clip's duration. For example, roleIndex1 2
    /// plays attack12_1. It runs until StopAni.
    /// </summary>
    IEnumerator Attack()
    {
        while (true)
        {
            if (UnityEngine.Random.Range(0, 2) == 0)
            {
                yield return new WaitForSeconds(2.5f);
            }
            else
            {
                yield return new WaitForSeconds(2f);
            }
            if (sk1 && sk2)
            {
                sk1.state.SetAnimation(0, "attack1" + roleIndex1 + "_1", false);
                sk2.state.SetAnimation(0, "attack1" + roleIndex2 + "_1", false);

                sk1.state.AddAnimation(0, "idle", true, sk1.skeleton.data.FindAnimation("attack1" + roleIndex1 + "_1").duration);
                sk2.state.AddAnimation(0, "idle", true, sk2.skeleton.data.FindAnimation("attack1" + roleIndex2 + "_1").duration);
            }
        }
    }

    /// <summary>
    /// Shows talk1 for 1.5 seconds, then waits 10 or 6 seconds, and repeats until stopped.
    /// </summary>
    IEnumerator TypeTwoAni()
    {
        while (true)
        {
            talk1.visible = true;
            yield return new WaitForSeconds(1.5f);
            talk1.visible = false;

            if (UnityEngine.Random.Range(0, 2) == 0)
            {
                yield return new WaitForSeconds(10);
            }
            else
            {
                yield return new WaitForSeconds(6);
            }
        }
    }
    /// <summary>
    /// Skips the opening 4 or 6 second wait while the panel isWatching. It then shows talk1, adds
    /// talk2 after 2 seconds, hides talk1 a second later and talk2 two seconds after that, and
    /// rests 8 or 2 seconds.
    /// </summary>
    IEnumerator TypeOneAni()
    {
        while (true)
        {
            if (!CountryFightPanel.GetInstance().isWatching)
            {
                if (UnityEngine.Random.Range(0, 2) == 0)
                {
                    yield return new WaitForSeconds(4);
                }
                else
                {
                    yield return new WaitForSeconds(6);
                }
            }


            talk1.visible = true;
            yield return new WaitForSeconds(2f);
            talk2.visible = true;
            yield return new WaitForSeconds(1f);

            talk1.visible = false;
            yield return new WaitForSeconds(2f);
            talk2.visible = false;

            if (UnityEngine.Random.Range(0, 2) == 0)
            {
                yield return new WaitForSeconds(8);
            }
            else
            {
                yield return new WaitForSeconds(2);
            }
        }
    }


    /// <summary>
    /// Skips the opening 2 or 4 second wait while isWatching. It then shows one bubble picked at
    /// random for 3 seconds, hides both and rests 10 or 4 seconds.
    /// </summary>
    IEnumerator TypeThreeAni()
    {
        while (true)
        {
            if (!CountryFightPanel.GetInstance().isWatching)
            {
                if (UnityEngine.Random.Range(0, 2) == 0)
                {
                    yield return new WaitForSeconds(2);
                }
                else
                {
                    yield return new WaitForSeconds(4);
                }
            }

            if (UnityEngine.Random.Range(0, 2) == 0)
            {
                talk1.visible = true;
            }
            else
            {
                talk2.visible = true;
            }
            yield return new WaitForSeconds(3f);

            talk1.visible = false;
            talk2.visible = false;

            if (UnityEngine.Random.Range(0, 2) == 0)
            {
                yield return new WaitForSeconds(10);
            }
            else
            {
                yield return new WaitForSeconds(4);
            }
        }
    }

    private void onChoose()
    {
        if (onchoose != null)
        {
            onchoose();
        }
    }

    private void onClick()
    {
        if (onclick != null)
        {
            onclick();
        }
    }
}

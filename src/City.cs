/*
 * Shows one ordinary enemy city on the country map from a CountryFightSave. Init wires the TV
 * navigation button and the click event. Each Refresh shows or hides the city and its map point,
 * picks a random look and a fire-icon state from the save's level, and attaches two fire particle
 * effects sized by that state when bad is nonzero. Choose and click are forwarded to the onchoose
 * and onclick actions set by the owner.
 */
using System;
using UnityEngine;
using FairyGUI;
using DG.Tweening;
using LitJson;

public class City : CityBase
{
    private GameObject fx1;
    private GameObject fx2;
    private GObject nametext;
    private GObject lvtext;

    /// <summary>
    /// citytype 0 makes CityBase.GetSave return fightsave rather than specialfightsave.
    /// </summary>
    public City()
    {
        citytype = 0;
    }

    // Use this for initialization
    public override void Init(GComponent c)
    {
        base.Init(c);
        tvbtn = UIManager.GetInstance().AddTvBtnG(c);
        tvbtn.tvonchoose = onChoose;
        this.gcom.onClick.Add(this.onClick);
        nametext = c.GetChild("nametext");
        lvtext = c.GetChild("lvtext");
        c.GetTransition("t0").invalidateBatchingEveryFrame = true;
    }

    /// <summary>
    /// A null save hides the city and its optional map point and returns before any child text is
    /// touched, so the labels keep their previous values.
    /// </summary>
    public void Refresh(CountryFightSave _save)
    {
        fightsave = _save;
        if(fightsave==null)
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
            if(point!=null)
            {
                point.visible = true;
            }
        }
        // Integer Random.Range excludes its upper bound, so the random state is one of 0 to 3.
        SetControllerState("random", UnityEngine.Random.Range(0, 4));
        // The level table's icon number is 1-based, and subtracting 1 makes it a controller index;
        // for example, countryFightIcon 3 gives level state 2.
        int fireindex = GameManager.localdata.GetCountryMineInfo(fightsave.lv).countryFightIcon-1;
        SetControllerState("level", fireindex);
        nametext.text = fightsave.GetAiInfo().name;
        lvtext.text = string.Empty + fightsave.lv;
        if (fightsave.bad == 0)
        {
            SetControllerState("c1", 0);
            this.point.asCom.GetController("c1").selectedIndex = 0;
        }
        else
        {
            SetControllerState("c1", 1);
            this.point.asCom.GetController("c1").selectedIndex = 1;
            // The particle start size follows fireindex: 0 or 1 gives 0.3, 2 or 3 gives 0.6, and 4
            // gives 0.8. Any other value logs an error and keeps 12.
            float scale = 12;
            switch (fireindex)
            {
                case 0:
                case 1:
                    scale = 0.3f; break;
                case 2:
                case 3:
                    scale = 0.6f; break;
                case 4:
                    scale = 0.8f; break;
                default:Debug.LogError("数据不对了,来这里看看"); break;
            }
            fx1 = GameObject.Instantiate(Resources.Load<GameObject>("sgry/fx/fire03"));
            fx1.transform.localPosition = Vector2.zero;
            fx1.GetComponent<ParticleSystem>().startSize = scale;
            // Disposes any display object the fx1 holder already has before the newly wrapped
            // particle object is set into it; fx2 repeats this below.
            if (gcom.GetChild("fx1").displayObject != null)
            {
                gcom.GetChild("fx1").displayObject.Dispose();
            }
            gcom.GetChild("fx1").asGraph.SetNativeObject(new GoWrapper(fx1));

            fx2 = GameObject.Instantiate(Resources.Load<GameObject>("sgry/fx/fire03"));
            fx2.GetComponent<ParticleSystem>().startSize = scale;
            fx2.transform.localPosition = Vector2.zero;
            if (gcom.GetChild("fx2").displayObject != null)
            {
                gcom.GetChild("fx2").displayObject.Dispose();
            }
            gcom.GetChild("fx2").asGraph.SetNativeObject(new GoWrapper(fx2));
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
        if(onclick!=null)
        {
            onclick();
        }
    }
}

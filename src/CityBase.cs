/*
 * Holds the state shared by map city views: the map point, the navigation button, the callbacks,
 * layout values and the save each subclass shows. GetSave returns the save that matches citytype.
 */
using System;
using UnityEngine;
using FairyGUI;
using DG.Tweening;
using LitJson;

public class CityBase : GPanelBase
{
    public int citytype;
    public GObject point;
    private MonoComponent mono;
    public int tvIndex;
    public TVBtnG tvbtn;
    public Action onchoose;
    public Action onclick;
    public Vector2 centerpos;
    public Rect visrect;
    public float tempAngle;
    public float tempDistance;

    public CountrySpecialFightSave specialfightsave;
    public CountryFightSave fightsave;

    public CityBase()
    {
        
    }

    /// <summary>
    /// citytype 0 returns fightsave; any other value returns specialfightsave, which stays null
    /// until a subclass sets it.
    /// </summary>
    public object GetSave()
    {
        if (citytype == 0)
        {
            return fightsave;
        }
        else
        {
            return specialfightsave;
        }
    }
}

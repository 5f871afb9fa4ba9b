/*
 * Pops up a fight power change: Refresh shows the panel for a positive value, places the side
 * graphics, plays the num transition and counts the number up, while Show arms a 2.5-second auto
 * close that hides, unloads and disposes the panel.
 */
using System.Collections.Generic;
using FairyGUI;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 战力变动
/// </summary>
public class PowerChangePanel : GPanelBase
{
    MonoComponent mono;
    static PowerChangePanel _instance;
    public PowerChangePanel()
    {

    }
    new public static PowerChangePanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new PowerChangePanel();
        }
        return _instance;
    }

    public override void Init(GComponent c)
    {
        base.Init(c);
        mono = c.displayObject.gameObject.AddComponent<MonoComponent>();
    }
    public void Refresh(int value)
    {
        // Zero or negative changes show nothing.
        if (value > 0)
        {
            Show(true);
            gcom.text = value + string.Empty;
            // Places testPre and arrow 0.75 title widths left and right of the title position.
            gcom.GetChild("testPre").position = gcom.GetChild("title").position - new Vector3(gcom.GetChild("title").width * 1.5f / 2, 0, 0);
            gcom.GetChild("arrow").position = gcom.GetChild("title").position + new Vector3(gcom.GetChild("title").width * 1.5f / 2, 0, 0);
            gcom.GetTransition("num").Play();
            mono.StartCoroutine(ani(value));
        }
    }
    IEnumerator ani(int value)
    {
        float num = 0;
        // 12 steps, each held for three fixed updates; value 100 shows 8, 16 and so on, and the
        // final line prints value exactly whatever the rounding.
        for (int i = 0; i < 12; i++)
        {
            num += (value / 12f);
            gcom.text = "[color=#FFFFFF,#FFD500]" + ((int)num) + "[/color]";
            yield return new WaitForFixedUpdate();
            yield return new WaitForFixedUpdate();
            yield return new WaitForFixedUpdate();
        }
        gcom.text = "[color=#FFFFFF,#FFD500]" + value + "[/color]";
    }
    IEnumerator waitClose(float t)
    {
        yield return new WaitForSeconds(t);
        Show(false);
    }
    public override void Show(bool b)
    {

        if (gcom == null || transform == null)
        {
            UIPackage.AddPackage("ui/fightpower");
            GComponent c = UIPackage.CreateObject("fightpower", "PowerChangePanel").asCom;
            GRoot.inst.AddChild(c);
            Init(c);
            gcom.fairyBatching = true;
            gcom.sortingOrder = 499;
        }
        base.Show(b);
        if (b)
        {
            // Stops any earlier count-up and close timer so a new Refresh restarts the 2.5-second
            // window.
            mono.StopAllCoroutines();
            mono.StartCoroutine(waitClose(2.5f));
        }
        else
        {
            UIPackage.RemovePackage("ui/fightpower");
            Dispose();
        }
    }
}

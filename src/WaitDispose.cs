using System.Collections;
using FairyGUI;
using UnityEngine;

/// <summary>
/// Disposes a UI object after a number of seconds (talk bubbles).
/// </summary>
public class WaitDispose : MonoBehaviour
{
    public void StartDispose(GObject obj, float sec)
    {
        StartCoroutine(DisposeLater(obj, sec));
    }

    IEnumerator DisposeLater(GObject obj, float sec)
    {
        yield return new WaitForSeconds(sec);
        obj.Dispose();
    }
}

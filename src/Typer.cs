using System;
using FairyGUI;
using UnityEngine;

/// <summary>
/// Types a text into a text field letter by letter in real time (it runs while the game is paused);
/// ToFinish shows the whole text at once. Either way the action given to StartType runs once.
/// </summary>
public class Typer : MonoBehaviour
{
    const float CharTime = 0.05f;
    public bool finish = true;
    GTextField textField;
    string text = "";
    Action onFinish;
    float timer;

    /// <summary>With clickFinish a click on btn finishes the typing.</summary>
    public void SetComponent(GTextField field, GComponent btn, bool clickFinish)
    {
        textField = field;
        if (clickFinish)
        {
            btn.onClick.Add(ToFinish);
        }
    }

    public void StartType(string s, Action act)
    {
        text = s;
        onFinish = act;
        timer = 0;
        finish = false;
        textField.text = "";
    }

    void Update()
    {
        if (finish) return;
        timer += Time.unscaledDeltaTime;
        int n = Math.Min(text.Length, (int)(timer / CharTime));
        if (n >= text.Length)
        {
            ToFinish();
        }
        else if (textField.text.Length != n)
        {
            textField.text = text.Substring(0, n);
        }
    }

    public void ToFinish()
    {
        if (finish) return;
        finish = true;
        textField.text = text;
        Action act = onFinish;
        onFinish = null;
        if (act != null) act();
    }
}

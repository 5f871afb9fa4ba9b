using System;
using FairyGUI;

/// <summary>
/// LuckBox's flippable card: the back ("pai") and the face ("face") of the component. A flip
/// squeezes the card to nothing, swaps the sides and opens it again.
/// </summary>
public class Card {

    public bool isOpen;
    GComponent gcom;
    const float flipTime = 0.3f;

    public void Init(GComponent c) {
        gcom = c;
        SetOpen(false);
    }

    /// <summary>The card turns about its middle.</summary>
    public void SetPerspective() {
        gcom.SetPivot(0.5f, 0.5f);
    }

    public void SetOpen(bool open) {
        isOpen = open;
        gcom.GetChild("face").visible = open;
        gcom.GetChild("pai").visible = !open;
        gcom.scaleX = 1;
    }

    public void Turn() {
        DoOpen(!isOpen, null);
    }

    /// <summary>Flips to the side asked for, then calls act(open); a card already on that side calls it at once.</summary>
    public void DoOpen(bool open, Action<bool> act) {
        if (open == isOpen) {
            if (act != null) act(open);
            return;
        }
        GTween.To(1, 0, flipTime / 2).SetTarget(gcom).OnUpdate((GTweener t) => gcom.scaleX = t.value).OnComplete(delegate () {
            SetOpen(open);
            GTween.To(0, 1, flipTime / 2).SetTarget(gcom).OnUpdate((GTweener t) => gcom.scaleX = t.value).OnComplete(delegate () {
                if (act != null) act(open);
            });
        });
    }
}

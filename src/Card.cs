using FairyGUI;

/// <summary>
/// The flip of a lucky-draw card: its back ("pai") or its face ("face") shows; a flip turns it over
/// in two half turns and then calls back with the side now up (true for the face).
/// </summary>
public class Card
{
    GComponent gcom;
    GObject face;
    GObject back;
    bool opened;

    public void Init(GComponent c)
    {
        gcom = c;
        face = c.GetChild("face");
        back = c.GetChild("pai");
        SetOpen(false);
    }

    /// <summary>Turns around its centre, as a card seen in perspective.</summary>
    public void SetPerspective()
    {
        gcom.SetPivot(0.5f, 0.5f);
    }

    public void SetOpen(bool open)
    {
        opened = open;
        face.visible = open;
        back.visible = !open;
        gcom.scaleX = 1;
    }

    public void Turn()
    {
        DoOpen(!opened, null);
    }

    /// <summary>The card narrows to its edge, the other side comes up, and it widens again.</summary>
    public void DoOpen(bool open, System.Action<bool> act)
    {
        GTween.To(1, 0, 0.15f).SetTarget(gcom).OnUpdate((GTweener t) => { gcom.scaleX = t.value.x; }).OnComplete(() =>
        {
            SetOpen(open);
            GTween.To(0, 1, 0.15f).SetTarget(gcom).OnUpdate((GTweener t) => { gcom.scaleX = t.value.x; }).OnComplete(() =>
            {
                if (act != null)
                {
                    act(open);
                }
            });
        });
    }
}

using System;
using FairyGUI;

/// <summary>
/// A hero's icon button: quality frame, portrait, name, level and stars of a HeroSave, or an empty
/// slot (c1 page 3) for null. onchoose runs when the focus lands on it, onclick when it is clicked.
/// </summary>
public class HeroIcon : GPanelBase {

    public int Index;
    public HeroSave herosave;
    public TVBtnG tvbtnG;
    public Action onchoose;
    public Action onclick;
    public GTweener chooseTween;
    public GTweener unchooseTween;

    public override void Init(GComponent c) {
        base.Init(c);
        tvbtnG = UIManager.GetInstance().AddTvBtnG(c);
        tvbtnG.tvonchoose = OnChoose;
        c.onClick.Set(OnClick);
    }

    public void Refresh(HeroSave save) {
        herosave = save;
        if (save == null) {
            SetControllerState("c1", 3);
            return;
        }
        HeroInfo info = save.GetInfo();
        SetControllerState("c1", 0);
        SetControllerState("quality", (int)info.quality);
        SetControllerState("star", save.star);
        gcom.GetChild("icon").icon = "ui://Lib/" + info.icon;
        gcom.GetChild("name").text = info.name;
        gcom.GetChild("lv").text = "LV." + save.lv;
    }

    public void OnChoose() {
        if (onchoose != null) onchoose();
    }

    public void OnClick() {
        if (onclick != null) onclick();
    }

    /// <summary>The chosen icon's upGroup bobs between y 0 and 6 until the choice moves on.</summary>
    public void ChooseAniPing() {
        GObject up = gcom.GetChild("upGroup");
        chooseTween = up.TweenMoveY(6, 0.5f).OnComplete(delegate () {
            chooseTween = up.TweenMoveY(0, 0.5f).OnComplete(ChooseAniPing);
        });
    }

    public override void Dispose() {
        if (chooseTween != null) chooseTween.Kill();
        if (unchooseTween != null) unchooseTween.Kill();
        base.Dispose();
    }
}

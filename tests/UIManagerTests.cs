using FairyGUI;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class UIManagerTests
{
    [Fact]
    public void AddTvBtnGGivesOneTVBtnGPerObject()
    {
        PlayerLoop.Reset();
        var b = new GButton();
        var t = UIManager.GetInstance().AddTvBtnG(b);
        Assert.Same(t, UIManager.GetInstance().AddTvBtnG(b));
        Assert.Same(b, t.gobj);
        Assert.NotSame(t, UIManager.GetInstance().AddTvBtnG(new GButton()));
        // a choose effect shows while its button has the focus
        var com = new GComponent();
        var fx = new GGraph();
        fx.name = "fx";
        com.AddChild(fx);
        UIManager.GetInstance().AddBtnChooseFx(com, "mainchoose", "fx");
        Assert.False(fx.visible);
        UIManager.GetInstance().AddTvBtnG(com).Choose(true);
        Assert.True(fx.visible);
    }
}

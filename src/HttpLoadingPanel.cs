using FairyGUI;

/// <summary>
/// Waiting sign over everything while a request to the game server runs; testHttp hides it when the
/// answers are in.
/// </summary>
public class HttpLoadingPanel : GPanelBase {
    private static HttpLoadingPanel _instance;

    public static HttpLoadingPanel GetInstance() {
        if (_instance == null) {
            _instance = new HttpLoadingPanel();
        }
        return _instance;
    }

    public override void Show(bool b) {
        if (gcom == null || transform == null) {
            GComponent _main = UIPackage.CreateObject("start", "HttpLoadingPanel").asCom;
            GRoot.inst.AddChild(_main);
            Init(_main);
            gcom.sortingOrder = 900;
            gcom.MakeFullScreen();
        }
        base.Show(b);
        if (!b) {
            Dispose();
        }
    }
}

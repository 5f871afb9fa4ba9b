using System.Collections;
using FairyGUI;
using UnityEngine;

/// <summary>
/// Loading screen of the real start: it asks the game server for the announcements, then sends a new
/// player into the story book and a returning one to the main menu, where a lord without a name is
/// asked for one.
/// </summary>
public class StartPanel : GPanelBase {
    private static StartPanel _instance;
    private MonoComponent mono;

    public static StartPanel GetInstance() {
        if (_instance == null) {
            _instance = new StartPanel();
        }
        return _instance;
    }

    public override void Init(GComponent c) {
        base.Init(c);
        c.displayObject.gameObject.AddComponent<ControlUITVG>();
        mono = c.displayObject.gameObject.AddComponent<MonoComponent>();
    }

    public void TrueStart() {
        Show(true);
        testHttp.GetInstance().Init();
        testHttp.GetInstance().GetNotice(delegate (LitJson.JsonData data) {
            for (int i = 0; i < data["data"].Count; i++) {
                GameManager.GetInstance().AnnounceList.Add((string)data["data"][i]);
            }
        });
        mono.StartCoroutine(Load());
    }

    // The bar fills over half a second while the announcements arrive.
    private IEnumerator Load() {
        GProgressBar bar = gcom.GetChild("bar").asProgress;
        for (int i = 1; i <= 10; i++) {
            bar.value = i * 10;
            yield return new WaitForSeconds(0.05f);
        }
        Show(false);
        AccountSave a = GameManager.savedata.account;
        // A new player, or one who left the tutorial battle (Guide01 needs it), gets the story and the battle.
        if (a.guide[0] < 2) {
            a.guidestep[0] = 0;
            // The story's five narrations are typed into the book's text fields; the battle follows it.
            StoryPanel story = StoryPanel.GetInstance();
            story.Show(true);
            for (int i = 0; i < 5; i++) {
                Typer t = story.transform.gameObject.AddComponent<Typer>();
                t.SetComponent(story.gcom.GetChild("text" + i).asTextField, null, false);
                story.typerList.Add(t);
            }
        } else {
            MainMenu.GetInstance().Show(true);
            if (a.nickname == string.Empty && !UIControlG.IsOnGuideControl) {
                NamePanel.GetInstance().Show(true);
            }
        }
    }

    public override void Show(bool b) {
        if (gcom == null || transform == null) {
            GComponent _main = UIPackage.CreateObject("start", "StartPanel").asCom;
            GRoot.inst.AddChild(_main);
            Init(_main);
            gcom.MakeFullScreen();
        }
        base.Show(b);
        if (b) {
            UIControlG.GetInstance().addUI(transform.gameObject);
        } else {
            UIControlG.GetInstance().closeUI(transform.gameObject);
            Dispose();
        }
    }
}

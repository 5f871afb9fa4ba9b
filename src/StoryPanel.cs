/*
 * Plays an opening story as an animated book and then hands off to a battle. Show builds the view
 * once and registers TurnPageAni and CloseAct as the open and close actions. Each finished page
 * turn goes to OnTurnComplete, which advances the shared page counter and either types narration
 * or queues another turn through WaitTurnPage. TurnPageAni reads that counter to choose the turn
 * speed and whether to lock key input, hide the continue button or close the panel. Typing
 * callbacks end in PrintOver, which shows the button again so the player can continue.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;
using DG.Tweening;
using FairyGUI;

public class StoryPanel : GPanelBase {
    private GComponent _mainView;
    /// <summary>
    /// Single shared panel; GetInstance creates it on first use.
    /// </summary>
    private static StoryPanel _instance;

    private FairyBook _book;
    /// <summary>
    /// Counts completed page turns; OnTurnComplete raises it and TurnPageAni switches on it,
    /// sometimes by two per turn.
    /// </summary>
    public int page = 0;
    private GObject continuebtn;
    private ControlUITVG control;
    private MonoComponent mono;
    /// <summary>
    /// StartPrint indexes entries 0 to 4 directly, so the list needs at least five typers before
    /// any narration starts.
    /// </summary>
    public List<Typer> typerList = new List<Typer>();

    public StoryPanel() {

    }

    public static StoryPanel GetInstance() {
        if (_instance == null) {
            _instance = new StoryPanel();
        }
        return _instance;
    }

    public override void Init(GComponent c) {
        base.Init(c);
        _mainView = c;

        _book = (FairyBook)_mainView.GetChild("book");
        _book.SetSoftShadowResource("ui://TurnPage/shadow_soft");

        // The book asks RenderPage to draw each page, with room for 50 pages, opening on the front
        // cover.
        _book.pageRenderer = RenderPage;
        _book.pageCount = 50;
        _book.currentPage = 0;
        _book.ShowCover(FairyBook.CoverType.Front, false);

        _book.onTurnComplete.Add(OnTurnComplete);

        GearBase.disableAllTweenEffect = true;
        GearBase.disableAllTweenEffect = false;
        control = c.displayObject.gameObject.AddComponent<ControlUITVG>();

        continuebtn = c.GetChild("ContinueBtn");
        continuebtn.onClick.Add(delegate {
                TurnPageAni();
        });
        List<TVBtnG> tvlist = new List<TVBtnG>();
        tvlist.Add(UIManager.GetInstance().AddTvBtnG(continuebtn));
        // The TV-style navigation table holds only the continue button, so remote or key input can
        // reach nothing else.
        control.refreshButtonsTable(tvlist, tvlist.Count, tvlist.Count, 1, 0, 0);

        mono = transform.gameObject.AddComponent<MonoComponent>();

        // A glow effect prefab is loaded and placed into the "fx" graph through a GoWrapper.
        GameObject fx = (GameObject)GameObject.Instantiate(Resources.Load("sgry/fx/ui/PowerupGlow6"));
        GoWrapper wrap = new GoWrapper(fx);
        gcom.GetChild("fx").asGraph.SetNativeObject(wrap);
    }

    /// <summary>
    /// 翻页动画
    /// </summary>
    private void TurnPageAni() {
        // Pages 0 to 4 wait for narration, 5 closes the panel, 6 to 14 turn on their own at rising
        // speed, and from 15 on no case matches, so the turn chain stops.
        switch(page) {
            case 0:
            case 1:
            case 2:
            case 3:
            case 4:
                // Key input stays locked until PrintOver runs after the typing on the new page.
                UIControlG.CanResponseKeyControlUITV = false;
                _book.TurnNext();
                _mainView.GetController("bookPos").selectedIndex = 1;
                continuebtn.visible = false;
                break;
            // Continue only closes the panel while the button is visible; the page still turns and
            // the button is hidden.
            case 5:
                Continue();
                _book.TurnNext();
                continuebtn.visible = false;
                break;
            case 6:
            case 7:
                // Page 6 gives 0.8 - 0.12 = 0.68 s and page 7 gives 0.66 s.
                FairyBook.EffectDuration = 0.8f - page * 0.02f;
                _book.TurnNext();
                break;
            case 8:
            case 9:
            case 10:
            case 11:
            case 12:
            case 13:
            case 14:
                // Page 8 gives 0.28 - 0.02 = 0.26 s; from page 12 on the result is 0.18 s or less
                // and is raised to the 0.2 s floor.
                FairyBook.EffectDuration = 0.28f - (page - 7) * 0.02f;
                if (FairyBook.EffectDuration < 0.2f) {
                    FairyBook.EffectDuration = 0.2f;
                }
                _book.TurnNext();
                break;
        }
    }

    /// <summary>
    /// 开始打印剧情
    /// </summary>
    private void StartPrint(int index, Action action) {
        switch (index) {
            case 1:
                typerList[0].StartType("        东汉末年，朝廷政治黑暗，十常侍横行朝野，人民饱受此现象恶果。", action);
                break;
            case 2:
                typerList[2].StartType("        随后，黄巾起义爆发，各地发生叛乱，朝廷无力招架只好放权给各地诸侯。", action);
                break;
            case 3:
                typerList[1].StartType("        虽成功镇压叛乱，但此时董卓趁势入京夺取政权，诛杀十常侍，废少帝立献帝。", action);
                break;
            case 4:
                typerList[4].StartType("        一时间天下大乱，各诸侯们纷纷起兵自立，造成了群雄割据的混乱局面。", action);
                break;
            case 5:
                typerList[3].StartType("        从此开启了近一百年的“三国乱世”，而我们的故事便从这里开始。", action);
                break;
        }
    }

    /// <summary>
    /// 打印完毕
    /// </summary>
    private void PrintOver() {
        continuebtn.visible = true;
        UIControlG.CanResponseKeyControlUITV = true;
    }

    /// <summary>
    /// 翻页完毕
    /// </summary>
    private void OnTurnComplete() {
        // The first turn prints one line; the second and third print two lines each in a chain,
        // and each of these ends in PrintOver.
        page++;
        if (page == 1) {
            StartPrint(1, () => {
                PrintOver();
            });
        } else if (page == 2) {
            // The extra increment makes a two-line page count as two, so the next completed turn
            // reaches 4 and the one after that reaches 6.
            page++;
            StartPrint(2, () => {
                StartPrint(3, PrintOver);
            });
        } else if (page == 4) {
            page++;
            StartPrint(4, () => {
                StartPrint(5, PrintOver);
            });
        } else if (gcom != null && transform != null) {
            mono.StartCoroutine(WaitTurnPage());
        }
    }
    private IEnumerator WaitTurnPage() {
        // Starting the next turn is delayed to the end of the frame, and the view is checked again
        // in case the panel was disposed meanwhile.
        yield return new WaitForEndOfFrame();
        if (gcom != null && transform != null) {
            TurnPageAni();
        }
    }

    /// <summary>
    /// The cast holds because Show registers BookPage as the class for the package's Page item.
    /// </summary>
    private void RenderPage(int index, GComponent page) {
        ((BookPage)page).render(index);
    }

    private void Continue() {
        // When the button is hidden, typing is still running, so the call does nothing.
        if (continuebtn.visible) {
            UIControlG.CanResponseKeyControlUITV = false;
            Show(false);
        }
    }

    private void CloseAct() {
        UIControlG.CanResponseKeyControlUITV = true;
        AudioManager.GetInstance().ChangeBGM("NULL");
        // Both UI packages are unloaded and the panel is disposed before the battle starts, so the
        // panel no longer holds this UI.
        UIPackage.RemovePackage("ui/TurnPage");
        if (UIPackage.GetByName("main") != null) {
            UIPackage.RemovePackage("ui/main");
        }
        Dispose();
        BattleManager.GetInstance().StartBattle();
    }

    public override void Show(bool b) {
        // The view is built only once; the packages and item extensions must be set before
        // CreateObject, or the book and pages would not be FairyBook and BookPage.
        if (gcom == null) {
            UIPackage.AddPackage("ui/main");
            UIPackage.AddPackage("ui/TurnPage");
            UIObjectFactory.SetPackageItemExtension("ui://TurnPage/Book", typeof(FairyBook));
            UIObjectFactory.SetPackageItemExtension("ui://TurnPage/Page", typeof(BookPage));

            GComponent _main = UIPackage.CreateObject("TurnPage", "Main").asCom;
            GRoot.inst.AddChild(_main);

            Init(_main);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
            // Opening the panel starts the first page turn, and closing it runs CloseAct.
            openAct = TurnPageAni;
            closeAct = CloseAct;
        }
        if (b) {
            UIControlG.GetInstance().changeUIImmediatly(transform.gameObject);
            AudioManager.GetInstance().ChangeBGM("bg_battle");
            AudioManager.GetInstance().SetVolume(0.3f);
        } else {
        }
        base.Show(b);
    }
}

/*
 * Shows a code entry screen before the game starts. The panel is built from the "start" package,
 * which must already be loaded, and it links the input field and the confirm button for TV
 * navigation. A correct code closes the panel and calls StartPanel.TrueStart; any other input
 * leaves the panel open and does nothing.
 */
using UnityEngine;
using FairyGUI;
using System.Collections.Generic;

public class TestLoginPanel : GPanelBase {
    private GObject SureBtn;
    private GObject RandomBtn;
    private GObject InputText;
    private static TestLoginPanel _instance;

    public TestLoginPanel() {

    }

    public static TestLoginPanel GetInstance() {
        if (_instance == null) {
            _instance = new TestLoginPanel();
        }
        return _instance;
    }

    public override void Init(GComponent c) {
        base.Init(c);

        // Selecting the input entry gives the text field focus through InputBtn.
        ControlUITVG control = c.displayObject.gameObject.AddComponent<ControlUITVG>();

        SureBtn = gcom.GetChild("SureBtn");
        InputText = gcom.GetChild("input").asCom.GetChild("title");

        SureBtn.onClick.Add(Ok);
        List<TVBtnG> btnlist = new List<TVBtnG>();
        InputText.onClick.Add(InputBtn);
        TVBtnG inputBtn = UIManager.GetInstance().AddTvBtnG(gcom.GetChild("input"));
        inputBtn.btntype = TVBtnG.btnType.INPUT;
        GTextInput inputtext = InputText.asTextInput;
        btnlist.Add(inputBtn);
        btnlist.Add(UIManager.GetInstance().AddTvBtnG(SureBtn));
        // The two entries are the input field first and the confirm button second.
        control.isGetOldBut = false;

        control.refreshButtonsTable(btnlist, btnlist.Count, 1, 2, 0, 1);
    }

    private void InputBtn() {
        InputText.asTextInput.RequestFocus();
    }

    private void Ok() {
        // Blank or whitespace-only input is ignored.
        if (!string.IsNullOrEmpty(InputText.text.Trim())) {
            // The check uses the untrimmed text, so spaces around the code make it fail.
            if (InputText.text == "335566") {
                Show(false);
                StartPanel.GetInstance().TrueStart();
            }
        } else {
        }
    }

    public override void Show(bool b) {
        if (gcom == null || transform == null) {
            // The "start" package is not added here, so it must already be loaded when Show builds
            // the view.
            GComponent _main = UIPackage.CreateObject("start", "TestLoginPanel").asCom;
            GRoot.inst.AddChild(_main);

            Init(_main);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
        }

        base.Show(b);
        if (b) {
            UIControlG.GetInstance().addUI(transform.gameObject);
        } else {
            // Closing disposes the view, so the next Show builds it again.
            UIControlG.GetInstance().closeUI(transform.gameObject);
            Dispose();
        }
    }
}

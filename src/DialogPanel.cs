/*
 * Runs scripted dialogue during a battle. Refresh or RefreshSpecialDialog loads a list of lines,
 * and CheckTalk opens the panel if any line belongs to the given step, keeping a callback for when
 * the step's lines run out. Each call to Continue either finishes the text being typed or types
 * the next line of the current step, removing it from the list and placing a Spine character on
 * the left for the own side or mirrored on the right for the enemy. The Typer is given GoNextTalk,
 * which starts a 10-second real-time wait and then calls Continue. When no line of the step
 * remains, the panel hides and runs the callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DialogPanel : GPanelBase
{
    private FairyGUI.GGraph role1;
    private FairyGUI.GGraph role2;

    SkeletonAnimation skeleton1;
    SkeletonAnimation skeleton2;

    FairyGUI.GTextField nameText;

    /// <summary>
    /// 玩家当前剧情
    /// </summary>
    private DialogStep currentstep;

    private List<DialogInfo> dialogList = new List<DialogInfo>();
    /// <summary>
    /// Role ids of every line not spoken by the own side; GetTeamBest picks from them when an
    /// own-side line has role id 0.
    /// </summary>
    List<int> enemyIDList = new List<int>();

    /// <summary>
    /// Callback passed to CheckTalk, run after the last line of the step.
    /// </summary>
    private System.Action act;

    private static DialogPanel _instance;

    /// <summary>
    /// Handle of the pending auto-advance wait, so Continue can stop it when the player advances
    /// first.
    /// </summary>
    private UnityEngine.Coroutine conCor;

    private MonoComponent mono;

    private Typer typer;
    
    public static DialogPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new DialogPanel();
        }
        return _instance;
    }

    public override void Init(FairyGUI.GComponent c)
    {
        base.Init(c);
        mono = c.displayObject.gameObject.AddComponent<MonoComponent>();
        mono.OnUpdate = Update;
        ControlUITVG control = c.displayObject.gameObject.AddComponent<ControlUITVG>();
        FairyGUI.GObject btn = (c.GetChild("ContinueBtn"));
        btn.onClick.Add(Continue);

        TVBtnG backbtn = UIManager.GetInstance().AddTvBtnG(btn);
        // The Continue button is both the back button and the only navigation entry, so a back
        // press also advances the dialogue.
        control.backBtn = backbtn;
        role1 = gcom.GetChild("role1").asGraph;
        role2 = gcom.GetChild("role2").asGraph;

        nameText = gcom.GetChild("name").asTextField;
        typer = c.displayObject.gameObject.AddComponent<Typer>();
        typer.SetComponent(gcom.GetChild("title").asTextField, btn.asCom, false);
        List<TVBtnG> btns = new List<TVBtnG>();
        btns.Add(backbtn);
        control.refreshButtonsTable(btns, btns.Count, 1,1,0,0);
    }
    void Update()
    {
    }
    private IEnumerator WaitGoNextTalk()
    {
        // Uses real time, so the 10-second wait still runs while the game is paused with a time
        // scale of 0.
        float timer = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup - timer < 10)//等待10秒
        {
            yield return null;
        }
        Continue();
    }
    private void GoNextTalk()
    {
        conCor=mono.StartCoroutine(WaitGoNextTalk());
    }
    /// <summary>
    /// Takes lines in list order: the first line whose step matches is played and removed, so each
    /// call moves on by exactly one line. Show(true) makes the first call itself.
    /// </summary>
    private void Continue()
    {
        if (typer.finish)
        {
            for (int i = 0; i < dialogList.Count; i++)
            {
                if (dialogList[i].step == currentstep)
                {
                    // Stops any pending auto-advance so an earlier timer cannot skip the line that
                    // is about to start.
                    if (conCor!=null)
                    {
                        mono.StopCoroutine(conCor);
                    }
                    
                    typer.StartType(dialogList[i].dialog, GoNextTalk);
                    switch (dialogList[i].teamtype)
                    {
                        case TeamType.SELF:
                            int id = dialogList[i].roleid;
                            // An own-side line with role id 0 is spoken by the hero GetTeamBest
                            // picks using the enemy id list.
                            if (id == 0)
                            {
                                id = GameManager.GetInstance().GetTeamBest(enemyIDList).id;
                            }
                            nameText.text = GameManager.localdata.GetHeroInfo(id).name;
                            // The prefab path is "sgry/hero0" followed by the id; for example, id
                            // 12 gives "sgry/hero012".
                            GameObject rolego = Object.Instantiate(Resources.Load("sgry/hero0" + id)) as GameObject;
                            SkeletonAnimation skeleton = rolego.transform.FindChild("skeleton").GetComponent<SkeletonAnimation>();
                            // Own-side characters keep a positive x scale and skin "1" if the
                            // skeleton has it; enemy characters use -100 to mirror and skin "2".
                            skeleton.transform.localScale = new Vector3(100, 100, 100);
                            skeleton.state.SetAnimation(0, "idle", true);
                            if (skeleton.skeleton.data.FindSkin("1") != null)
                            {
                                skeleton.initialSkinName = "1";
                            }
                            skeleton.Reset();
                            // Any character already shown in role1 is disposed before the new
                            // wrapper takes its place.
                            if (role1.displayObject != null)
                            {
                                role1.displayObject.Dispose();
                            }
                            FairyGUI.GoWrapper wrapper = new FairyGUI.GoWrapper(skeleton.gameObject);
                            
                            role1.asGraph.SetNativeObject(wrapper);
                            Object.Destroy(rolego);
                            // Controller c1 shows which side is speaking: 0 for the own side, 1
                            // for the enemy.
                            SetControllerState("c1", 0);
                            break;
                        case TeamType.ENEMY:

                            int id2 = dialogList[i].roleid;
                            if (id2 == 0)
                            {
                                // An enemy line with no speaker falls back to hero 604, and a
                                // message is logged.
                                Debug.Log("敌方说话人物未填写，被换为604武将");
                                id2 = 604;
                            }
                            nameText.text = GameManager.localdata.GetHeroInfo(id2).name;
                            GameObject rolego2 = Object.Instantiate(Resources.Load("sgry/hero0" + id2)) as GameObject;
                            skeleton = rolego2.transform.FindChild("skeleton").GetComponent<SkeletonAnimation>();
                            skeleton.transform.localScale = new Vector3(-100, 100, 100);
                            skeleton.state.SetAnimation(0, "idle", true);
                            if (skeleton.skeleton.data.FindSkin("2") != null)
                            {
                                skeleton.initialSkinName = "2";
                            }
                            skeleton.Reset();
                            wrapper = new FairyGUI.GoWrapper(skeleton.gameObject);
                            if (role2.displayObject != null)
                            {
                                role2.displayObject.Dispose();
                            }
                            role2.asGraph.SetNativeObject(wrapper);
                            Object.Destroy(rolego2);
                            SetControllerState("c1", 1);
                            break;
                    }
                    // Because played lines are removed, the list is used up as it plays; Refresh
                    // must reload it before the same dialogue can play again.
                    dialogList.RemoveAt(i);
                    return;
                }
            }
            // No line is left for this step: the panel hides and disposes first, then the callback
            // runs.
            Show(false);
            act();
        }
        else
        {
            // While text is still being typed, a press completes it instead of moving to the next
            // line.
            typer.ToFinish();
        }
    }
    /// <summary>
    /// 刷新关卡对话框体。id为对话的ID。
    /// </summary>
    public void Refresh(int id)
    {
        // The enemy id list is rebuilt from the newly loaded lines so that the GetTeamBest
        // fallback uses this dialogue's speakers.
        dialogList = GameManager.localdata.GetDialogInfo(id);
        enemyIDList.Clear();
        for (int i = 0; i < dialogList.Count; i++)
        {
            if (dialogList[i].teamtype != TeamType.SELF)
            {
                enemyIDList.Add(dialogList[i].roleid);
            }
        }
    }

    /// <summary>
    /// 刷新随机的对话框体。id为对话随机组的ID。
    /// </summary>
    public void RefreshSpecialDialog(int specialTypeID)
    {
        dialogList = GameManager.localdata.GetRandomSpecialDialogInfo(specialTypeID);
        enemyIDList.Clear();
        for (int i = 0; i < dialogList.Count; i++)
        {
            if (dialogList[i].teamtype != TeamType.SELF)
            {
                enemyIDList.Add(dialogList[i].roleid);
            }
        }
    }
    /// <summary>
    /// 检测是否有此阶段对话，有则打开对话，没有则返回
    /// </summary>
    public bool CheckTalk(DialogStep step,System.Action next)
    {
        // When no line matches, the method returns false and leaves the callback, the current step
        // and the panel unchanged.
        for (int i = 0; i < dialogList.Count; i++)
        {
            if (dialogList[i].step == step)
            {
                act = next;
                currentstep = step;
                Show(true);
                return true; 
            }
        }
        return false;
    }

    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            FairyGUI.GComponent com;
            com = FairyGUI.UIPackage.CreateObject("battle", "DialogPanel").asCom;
            FairyGUI.GRoot.inst.AddChild(com);
            Init(com);
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
        }
        base.Show(b);
        if (b )
        {
            // Plays the first line as soon as the panel opens.
            Continue();
            UIControlG.GetInstance().addUI(transform.gameObject);
        }
        else
        {
            // Disposes the panel as well, so the next show builds a new component and a new Typer.
            UIControlG.GetInstance().closeUI(transform.gameObject);
            Dispose();
        }
    }
}

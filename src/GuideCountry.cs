/*
 * Runs the long country guide as a lazily created singleton. Init fills myGuide with coroutine
 * steps in display order: dialogue lines, holes that only focus an area, and holes that click
 * buttons on the country, building, mission and hero panels. Show builds the component when
 * missing and calls StartAt with the larger of pageindex and the saved step for slot 8.
 * UpdateGuide starts the coroutine at pageindex; past the last step it marks the guide over, saves
 * progress 3 and hides. Click steps set the GuideCom's ContinueAct either to advance in place
 * through ContinueBtn or to hide the guide and increment pageindex, leaving the next page for the
 * next Show.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;

public class GuideCountry : GuideBase
{

    static GuideCountry _instance;
    public GuideCountry() { }
    public static GuideCountry GetInstance()
    {
        if (_instance == null) _instance = new GuideCountry();
        return _instance;
    }

    /// <summary>
    /// The list is cleared and rebuilt on every call. The iterators are only created here; their
    /// bodies run when UpdateGuide starts them, which is why guideTextList can be loaded
    /// afterwards.
    /// </summary>
    public override void Init(GComponent c)
    {
        myGuide.Clear();
        myGuide.Add(TypingTest(0));
        myGuide.Add(TypingTest(1));
        myGuide.Add(FocusingBuild());
        myGuide.Add(TypingTest(2));
        myGuide.Add(FocusingBuild2());
        myGuide.Add(TypingTest(3));
        myGuide.Add(TypingTest(4));
        myGuide.Add(clickMineBtn());
        myGuide.Add(TypingTest(5));
        myGuide.Add(clickCoinMineBtn());
        myGuide.Add(clickPowerMineBtn());
        myGuide.Add(FocusingLv());
        myGuide.Add(TypingTest(6));
        myGuide.Add(TypingTest(7));
        myGuide.Add(clickMission());
        myGuide.Add(TypingTest(8));
        myGuide.Add(clickFirstMission());
        myGuide.Add(FocusingMissionCondition());
        myGuide.Add(TypingTest(9));
        myGuide.Add(FocusingMissionRewardBase());
        myGuide.Add(TypingTest(10));
        myGuide.Add(FocusingMissionReward());
        myGuide.Add(TypingTest(11));
        myGuide.Add(FocusingMissionFightPower());
        myGuide.Add(TypingTest(12));
        myGuide.Add(TypingTest(13));
        myGuide.Add(clickFirstIcon());
        myGuide.Add(clickFirstHero());
        myGuide.Add(clickSendHero());
        myGuide.Add(FocusingTime());
        myGuide.Add(TypingTest(14));
        myGuide.Add(WaitTimeEnd());
        myGuide.Add(clickGetMission());

        // Slot used by Show to read the saved step; set before base.Init.
        guideIndex = 8;
        base.Init(c);

        guideTextList = GameManager.localdata.GetGuideText(1800);
    }

    public override void UpdateGuide(bool save)
    {
        // Page 11 is FocusingLv, the step after the power mine upgrade; save is forced to true
        // there whatever the caller passed.
        if (pageindex == 11)
        {
            save = true;
        }
        if (pageindex >= myGuide.Count)
        {
            guideOver = true;
            GameManager.savedata.SetGuide(8, 3);
            Show(false);
            UIControlG.IsOnGuideControl = false;

        }
        else
        {
            // The listed indices are positions in myGuide: 4 is FocusingBuild2, 32 is
            // clickGetMission. Inserting or removing a step in Init shifts which steps get
            // disposeBeforGuideCom.
            if (pageindex == 4 || pageindex == 6 || pageindex == 13 || pageindex == 19 || pageindex == 21 || pageindex == 23 || pageindex == 25 || pageindex == 32)
            {
                disposeBeforGuideCom();
            }

            // Only the first step after opening is started through Wait.
            if (firstOpen)
            {
                firstOpen = false;
                mono.StartCoroutine(Wait(myGuide[pageindex]));
            }
            else
            {
                mono.StartCoroutine(myGuide[pageindex]);
            }
        }
        base.UpdateGuide(save);
    }


    /// <summary>
    /// Each dialogue step opens a fresh GuideCom via ShowNext(true). An index past the end of
    /// guideTextList uses AddTypingEffect's defaults. Text 8, at page 15 right after clickMission,
    /// waits one second first.
    /// </summary>
    IEnumerator TypingTest(int index)
    {
        if (index == 8)
        {
            yield return new WaitForSeconds(1);
        }
        ShowNext(true);
        if (index >= guideTextList.Count)
        {
            current.AddTypingEffect(null, null);
        }
        else
        {
            current.AddTypingEffect(guideTextList[index], null);
        }
        yield return null;
    }

    /// <summary>
    /// Keeps the guide open. The hole is centred on targetbtn in gcom space and selects it in its
    /// own ControlUITVG; it is 1:1 when square and 1.5x otherwise, so a 100x40 button gets a 150x60
    /// ellipse. Without act, a press clicks the button and then ContinueBtn; with act, only act
    /// runs.
    /// </summary>
    void guideClickBtn(GObject targetbtn, int size, Action act = null, bool square = false)
    {
        var pos = targetbtn.TransformPoint(new Vector2(targetbtn.width / 2, targetbtn.height / 2), gcom);
        ShowNext(false);
        var tvbtn = targetbtn.displayObject.gameObject.GetComponent<TVBtnG>();
        tvbtn.myControlUITV.ChangeChooseBtn(tvbtn);
        current.gcom.GetChild("drag").asCom.GetChild("title").text = string.Empty;
        current.ContinueAct = delegate
        {
            if (act != null)
            {
                act();
            }
            else
            {
                targetbtn.onClick.Call();
                ContinueBtn();
            }

        };
        if (square)
        {
            current.DigHole(pos, delegate
            {
                canDo = true;
            }, targetbtn.width, targetbtn.height, size, 1, string.Empty, square);
        }
        else
        {
            current.DigHole(pos, delegate
            {
                canDo = true;
            }, targetbtn.width * 1.5f, targetbtn.height * 1.5f, size, 1, string.Empty, square);
        }
    }
    /// <summary>
    /// Same hole as guideClickBtn, but a press first hides the guide and increments pageindex
    /// before clicking or running act. The guide does not call ContinueBtn here; it resumes on the
    /// next page when shown again.
    /// </summary>
    void guideClickBtnWaitCheck(GObject targetbtn, int size, Action act = null, bool square = false)
    {
        var pos = targetbtn.TransformPoint(new Vector2(targetbtn.width / 2, targetbtn.height / 2), gcom);

        ShowNext(false);
        var tvbtn = targetbtn.displayObject.gameObject.GetComponent<TVBtnG>();
        tvbtn.myControlUITV.ChangeChooseBtn(tvbtn);
        current.gcom.GetChild("drag").asCom.GetChild("title").text = string.Empty;
        current.ContinueAct = delegate
        {
            Show(false);
            pageindex++;
            if (act != null)
            {
                act();
            }
            else
            {
                targetbtn.onClick.Call();
            }


        };
        if (square)
        {
            current.DigHole(pos, delegate
            {
                canDo = true;
            }, targetbtn.width, targetbtn.height, size, 1, string.Empty, square);
        }
        else
        {
            current.DigHole(pos, delegate
            {
                canDo = true;
            }, targetbtn.width * 1.5f, targetbtn.height * 1.5f, size, 1, string.Empty, square);
        }
    }
    /// <summary>
    /// Focus-only step: drag uses mod 0, no ContinueAct is set, and overDispose is cleared on the
    /// new GuideCom. The step ends when the mask transition finishes, by running act or else
    /// restoring canDo and calling ContinueBtn. The hole is 1:1 when square and 1.2x otherwise.
    /// </summary>
    void guideFocusingObj(GObject targetbtn, int size, Action act = null, bool square = false)
    {
        var pos = targetbtn.TransformPoint(new Vector2(targetbtn.width / 2, targetbtn.height / 2), gcom);
        var w = targetbtn.width;
        var h = targetbtn.height;
        ShowNext(false);
        current.overDispose = false;
        if (square)
        {
            current.DigHole(pos, delegate
            {
                if (act != null)
                {
                    act();
                }
                else
                {
                    canDo = true;
                    ContinueBtn();
                }

            }, w, h, size, 0, string.Empty, square);
        }
        else
        {
            current.DigHole(pos, delegate
            {
                if (act != null)
                {
                    act();
                }
                else
                {
                    canDo = true;
                    ContinueBtn();
                }

            }, w * 1.2f, h * 1.2f, size, 0, string.Empty, square);
        }

    }

    IEnumerator FocusingBuild2()
    {
        var powermine = CountryPanel.GetInstance().powerMineBuild;
        guideFocusingObj(powermine, 4);
        yield return null;
    }
    IEnumerator FocusingBuild()
    {
        var coinmine = CountryPanel.GetInstance().coinMineBuild;
        guideFocusingObj(coinmine, 4);
        yield return null;
    }
    IEnumerator FocusingLv()
    {
        var lv = CountryPanel.GetInstance().gcom.GetChild("guideMask");
        guideFocusingObj(lv, 8, null, true);
        yield return null;
    }
    IEnumerator clickMineBtn()
    {
        GObject targetbtn = CountryPanel.GetInstance().mineBtn;
        guideClickBtnWaitCheck(targetbtn, 8);
        yield return null;
    }
    IEnumerator clickCoinMineBtn()
    {
        GObject targetbtn = BuildingPanel.GetInstance().coinMine;

        // Square hole with transition t3. The press hides the panel without disposing it and moves
        // on only when CoinMine calls back.
        guideClickBtn(targetbtn, 3, () =>
        {
            current.gcom.visible = false;
            // Progress 1 is saved before the upgrade, so a restart that replays the guide from its
            // saved page finds the coin mine topped up to 1, not filled again.
            GameManager.savedata.SetGuide(8, 1);
            BuildingPanel.GetInstance().CoinMine(true, () =>
            {
                ContinueBtn();
            });
        }, true);
        yield return null;
    }
    IEnumerator clickPowerMineBtn()
    {
        GObject targetbtn = BuildingPanel.GetInstance().powerMine;
        // The press hides the guide, increments pageindex and saves progress 2. The upgrade
        // callback only closes BuildingPanel, so the guide continues at page 11 on its next Show.
        guideClickBtnWaitCheck(targetbtn, 3, () =>
        {
            GameManager.savedata.SetGuide(8, 2);
            BuildingPanel.GetInstance().PowerMine(true, () =>
            {
                BuildingPanel.GetInstance().Close();
            });
        }, true);
        yield return null;
    }

    IEnumerator clickMission()
    {
        GObject targetbtn = CountryPanel.GetInstance().sendBtn;
        // setMissionByGuide runs before sendBtn's own click handlers are invoked.
        guideClickBtnWaitCheck(targetbtn, 8, () =>
        {
            MissionPanel.GetInstance().setMissionByGuide();
            targetbtn.onClick.Call();
        });
        yield return null;
    }
    IEnumerator clickFirstMission()
    {
        GObject targetbtn = MissionPanel.GetInstance().iconlist[0].gcom;
        guideClickBtnWaitCheck(targetbtn, 4, null, true);
        yield return null;
    }
    IEnumerator FocusingMissionRewardBase()
    {
        GObject bt = MissionDetailPanel.GetInstance().gcom.GetChild("scaler").asCom.GetChild("rewardBg1");
        guideFocusingObj(bt, 8);
        yield return null;
    }
    IEnumerator FocusingMissionReward()
    {
        GObject bt = MissionDetailPanel.GetInstance().gcom.GetChild("scaler").asCom.GetChild("rewardBg2");
        guideFocusingObj(bt, 8);
        yield return null;
    }
    IEnumerator FocusingMissionCondition()
    {
        // Waits one second before measuring conditiontext.
        yield return new WaitForSeconds(1);
        GObject bt = MissionDetailPanel.GetInstance().conditiontext;
        guideFocusingObj(bt, 8);
        yield return null;
    }
    IEnumerator FocusingMissionFightPower()
    {
        GObject bt = MissionDetailPanel.GetInstance().fightpowertext;

        guideFocusingObj(bt, 8);
        yield return null;
    }
    IEnumerator clickFirstIcon()
    {
        GObject targetbtn = MissionDetailPanel.GetInstance().heroiconlist[0].gcom;

        guideClickBtn(targetbtn, 8);
        yield return null;
    }
    IEnumerator clickFirstHero()
    {
        // ChooseHero's result is used as a 1-based position in btnlist, hence the -1.
        GObject targetbtn = ChooseHeroPanel.GetInstance().btnlist[ChooseHeroPanel.GetInstance().ChooseHero(108) - 1].gcom;

        guideClickBtn(targetbtn, 16);
        yield return null;
    }
    IEnumerator clickSendHero()
    {
        GObject targetbtn = MissionDetailPanel.GetInstance().sureBtn;
        guideClickBtnWaitCheck(targetbtn, 8, () =>
        {
            MissionDetailPanel.GetInstance().guideSend();
        });
        yield return null;
    }
    IEnumerator FocusingTime()
    {
        var icon = MissionPanel.GetInstance().iconlist[0].gcom;
        GObject time = icon.GetChild("bar");
        guideFocusingObj(time, 8, null, true);
        yield return null;
    }
    /// <summary>
    /// Ends once the first mission icon's save state is 2. A yielded float resumes on the next
    /// frame, so the state is checked once per frame.
    /// </summary>
    IEnumerator WaitTimeEnd()
    {
        while (true)
        {
            if (MissionPanel.GetInstance().iconlist[0].save.state == 2)
                break;
            yield return 0.1f;
        }
        ContinueBtn();
        yield return null;
    }
    IEnumerator clickGetMission()
    {
        GObject targetbtn = MissionPanel.GetInstance().iconlist[0].gcom;
        // Sets guideOver and increments pageindex before clicking the icon and calling
        // ContinueBtn.
        guideClickBtn(targetbtn, 8, () =>
        {
            pageindex++;
            guideOver = true;
            targetbtn.onClick.Call();
            ContinueBtn();
        }, true);
        yield return null;
    }



    /// <summary>
    /// Builds the package component when gcom or transform is null and puts it at sorting order
    /// 497. It then starts at the further of pageindex and the saved step: pageindex 12 with a
    /// saved 11 starts at 12. Hiding disposes.
    /// </summary>
    public override void Show(bool b)
    {
        if (gcom == null || transform == null)
        {
            UIPackage.AddPackage("ui/guide");
            var countryComGuide = UIPackage.CreateObject("guide", "guideCountry").asCom;
            GRoot.inst.AddChild(countryComGuide);
            Init(countryComGuide);
            countryComGuide.sortingOrder = 497;
            gcom.fairyBatching = true;
            gcom.MakeFullScreen();
        }
        base.Show(b);
        if (b)
        {
            if (pageindex > GameManager.savedata.account.guidestep[guideIndex])
            {
                StartAt(pageindex);
            }
            else
            {
                StartAt(GameManager.savedata.account.guidestep[guideIndex]);
            }
        }
        else
        {
            Dispose();
        }
    }
}

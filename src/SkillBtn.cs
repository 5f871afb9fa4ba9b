/*
 * Shows one hero's skill button in the battle HUD. SetHero binds the hero, BattlePanel calls
 * Update every frame to mirror HP and SP into bars and controllers, and OnClick casts the skill
 * once it is ready. The first time a skill becomes ready during the skill guide, Update freezes
 * time and starts the particle animator on the effect. A successful cast removes that animator.
 */
using UnityEngine;
using FairyGUI;

public class SkillBtn : GPanelBase
{
    private int btnIndex;

    private Hero hero;

    private GProgressBar hpProgress;

    private GProgressBar spProgress;

    private GameObject fxObj;

    public override void Init(GComponent c)
    {
        base.Init(c);

        c.onClick.Add(OnClick);

        hpProgress = c.GetChild("hp").asProgress;
        spProgress = c.GetChild("sp").asProgress;

        // The effect lives in the "fx" graph for the button's lifetime; ShowGuideFX only adds an
        // animator to it.
        fxObj = UnityEngine.Object.Instantiate(Resources.Load("sgry/fx/electro2")) as GameObject;
        GoWrapper g = new GoWrapper(fxObj);

        gcom.GetChild("fx").asGraph.SetNativeObject(g);
    }

    public void ShowGuideFX()
    {
        fxObj.AddComponent<ParticaleAnimator>();
    }

    public void Update()
    {
        if(hero)
        {
            float hp = hero.attribute.GetHpPercent();
            float sp = hero.attribute.GetSpPercent();

            hpProgress.value = hp;
            spProgress.value = sp;

            // Ready means SP at 100 and the hero alive (c1 = 0). The guide check requires a
            // nonzero time scale, and because it zeroes the time scale it does not fire again
            // every frame.
            if(sp >= 100 && hp > 0)
            {
                SetControllerState("c1",0);

                if(!Guide01.GetInstance().skillOver && Time.timeScale != 0)
                {
                    Guide01.GetInstance().SetSkillIndex(btnIndex);
                    ShowGuideFX();
                    Time.timeScale = 0;

                    GameManager.GetInstance().CheckGuide();
                }
            }
            else
            {
                SetControllerState("c1",1);
            }

            // Controller c2 marks a dead hero (state 1).
            if(hp > 0)
            {
                SetControllerState("c2",0);
            }
            else
            {
                SetControllerState("c2",1);
            }
        }
    }

    public void SetHero(int id,int btnIndex)
    {
        this.btnIndex = btnIndex;
        // May yield null; then labels stay unset, and Update and OnClick skip the button.
        hero = BattleManager.GetInstance().GetHeroByID(id);

        if(hero != null)
        {
            gcom.GetChild("heroName").text =
            "[color=#FFFFFF,#FFD500]" + hero.info.name + "[/color]";

            gcom.GetChild("icon").icon = "ui://Lib/" + hero.info.icon;
        }
    }

    /// <summary>
    /// Casts only after the skill guide is over, during FIGHTING, with a ready living hero; the
    /// guide animator is removed only when UseSkill reports success.
    /// </summary>
    public void OnClick()
    {
        if(Guide01.GetInstance().skillOver)
        {
            if(BattleManager.GetInstance().battleprogress == BattleProgress.FIGHTING )
            {
                if(hero && hero.attribute.GetSpPercent() >= 100 && hero.attribute.GetHpPercent() > 0)
                {
                    if(hero.UseSkill())
                    {
                        if(fxObj.GetComponent<ParticaleAnimator>() != null)
                        {
                            GameObject.Destroy(fxObj.GetComponent<ParticaleAnimator>());
                        }
                    }
                          
                }
            }
        }
    }
}

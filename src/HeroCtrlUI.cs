/*
 * Routes attack and skill presses from on-screen buttons and an optional gamepad to the local hero
 * and the BtnSkill buttons. A press shows the attack range, turns toward a target and opens the
 * skill's aiming joystick. A release closes the joystick, applies the aimed direction and casts,
 * unless CancelSkill set the cancel flag. A successful cast plays the click effect, starts the
 * cooldown and charges mana on that button, then rechecks mana on all three skill buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeroCtrlUI : MonoBehaviour
{
    /// <summary>
    /// Index matches the parameter string: 0 is the basic attack and 1 to 3 are skills. Skill and
    /// its mana loop index 1 to 3 directly, so four entries are needed.
    /// </summary>
    public BtnSkill[] skills;
    public Image btnCancel, btnCancelQuan;
    public GameObject skillInfoPanelPrefab;

    public bool listenJoystick = false;

    /// <summary>
    /// Set by CancelSkill while a skill is held, checked on release to skip the cast, and cleared
    /// on every new skill press.
    /// </summary>
    private bool cancelSkill = false;

    void Awake()
    {
        // UI presses go through the one-argument overload, which lets a long press open the info
        // panel.
        ButtonEvent.AddEventListener("BtnAtkDown", OnBtnAtkDown);
        ButtonEvent.AddEventListener("BtnAtkUp", OnBtnAtkUp);
        btnCancel.gameObject.SetActive(false);
    }

    void Start()
    {
        btnCancelQuan.enabled = false;

        if (SoltaRen.NetRoom.instance != null)
        {
            // Starts at 1 because skills[0], the basic attack, gets no skill icon.
            for (int i = 1; i < skills.Length; i++)
            {
                skills[i].SetIcon(SoltaRen.NetRoom.instance.currHeroInfo.heroID, i);
            }
        }
    }

    void Update()
    {
        // A, B, X and Y map to the attack and skills 1 to 3. They pass false, so holding a gamepad
        // button never opens the info panel.
        if (listenJoystick)
        {
            if (Joystick.PressA)
            {
                OnBtnAtkDown("0", false);
            }
            if (Joystick.PressB)
            {
                OnBtnAtkDown("1", false);
            }
            if (Joystick.PressX)
            {
                OnBtnAtkDown("2", false);
            }
            if (Joystick.PressY)
            {
                OnBtnAtkDown("3", false);
            }

            if (Joystick.ReleaseA)
            {
                OnBtnAtkUp("0");
            }
            if (Joystick.ReleaseB)
            {
                OnBtnAtkUp("1");
            }
            if (Joystick.ReleaseX)
            {
                OnBtnAtkUp("2");
            }
            if (Joystick.ReleaseY)
            {
                OnBtnAtkUp("3");
            }
        }
    }

    private void OnBtnAtkDown(string param)
    {
        OnBtnAtkDown(param, true);
    }

    private void OnBtnAtkDown(string param, bool canListenSkillInfo)
    {
        Player myHero = Player.MyHero;

        switch (param)
        {
            case "0":
                myHero.ShowAtkRange(true, myHero.playerProperties.AttackRadius(StateController.StateEnum.Attack));
                // The basic attack has no mana or cooldown check here.
                myHero.Attack();
                skills[0].PlayerClickEff();
                break;
            case "1":
                Skill(1, true, myHero.actorCombat.skill1, canListenSkillInfo);
                break;
            case "2":
                Skill(2, true, myHero.actorCombat.skill2, canListenSkillInfo);
                break;
            case "3":
                Skill(3, true, myHero.actorCombat.skill3, canListenSkillInfo);
                break;
        }
    }

    private void OnBtnAtkUp(string param)
    {
        Player myHero = Player.MyHero;

        switch (param)
        {
            case "0":
                myHero.ShowAtkRange(false, 0);
                break;
            case "1":
                Skill(1, false, myHero.actorCombat.skill1, false);
                break;
            case "2":
                Skill(2, false, myHero.actorCombat.skill2, false);
                break;
            case "3":
                Skill(3, false, myHero.actorCombat.skill3, false);
                break;
        }
    }

    /// <summary>
    /// Handles both press (down true) and release of skill num. Both are ignored when mana or the
    /// cooldown is not ready, and btnCancel is then left as it was.
    /// </summary>
    private void Skill(int num, bool down, ActorCombat.Combat combat, bool canListenSkillInfo)
    {
        if (!UIBattle.instance.heroCtrlUI.skills[num].MPEnough())
        {
            return;
        }
        if (!UIBattle.instance.heroCtrlUI.skills[num].CDEnough())
        {
            return;
        }

        Player myHero = Player.MyHero;

        if (down)
        {
            if (canListenSkillInfo)
            {
                skills[num].OnDownSkillInfoListen();
            }

            //After skill up to cancel skill, down too fast so fixed if joystick
            cancelSkill = false;

            // Maps num to its state, with Skill1 as the default for 1.
            var skillState = StateController.StateEnum.Skill1;
            switch (num)
            {
                case 2: 
                    skillState = StateController.StateEnum.Skill2; 
                    break;
                case 3: 
                    skillState = StateController.StateEnum.Skill3; 
                    break;
            }
            var atkRadius = myHero.playerProperties.AttackRadius(skillState);
            myHero.ShowAtkRange(true, atkRadius);
            myHero.CheckTargetAndForward(skillState, combat.type, atkRadius);

            if (combat.type == ActorCombat.Type.SkillArrow || combat.type == ActorCombat.Type.SkillFan
                || combat.type == ActorCombat.Type.SkillFreeRange)
            {
                // The default aim is the hero's yaw in radians. With a nearest target it becomes
                // atan2(dx, dz) toward it; for example, a target straight along +x gives π/2.
                var radian = myHero.trans.eulerAngles.y * Mathf.PI / 180;
                if (myHero.nearestTarget)
                {
                    radian = Mathf.Atan2(myHero.nearestTarget.trans.position.x - myHero.trans.position.x, myHero.nearestTarget.trans.position.z - myHero.trans.position.z);
                }
                skills[num].StartJoystick(radian);
            }
        }
        else
        {
            skills[num].StopJoystick();

            // float.MinValue marks that no aim direction is set; otherwise the hero is turned to
            // it before casting.
            if (myHero.skillDirectionAngle != float.MinValue)
            {
                myHero.lockJoystickForSkill = true;
                myHero.trans.eulerAngles = new Vector3(0, myHero.skillDirectionAngle, 0);
            }

            if (!cancelSkill)
            {
                bool skillEnable = myHero.Skill(num);
                if (skillEnable)
                {
                    if (combat.type == ActorCombat.Type.SkillFreeRange)
                    {
                        var skillState = StateController.StateEnum.Skill1;
                        switch (num)
                        {
                            case 2:
                                skillState = StateController.StateEnum.Skill2;
                                break;
                            case 3:
                                skillState = StateController.StateEnum.Skill3;
                                break;
                        }

                        // For a successful free-range cast, the target check uses half the spell
                        // range.
                        var atkRadius = myHero.playerProperties.SpellRange(skillState) * 0.5f;
                        myHero.CheckTargetAndForward(skillState, combat.type, atkRadius);
                    }

                    skills[num].PlayerClickEff();
                    skills[num].StartCD(myHero.playerProperties.SkillCD(num));
                    // Any cast may change mana, so every skill button re-evaluates its enabled
                    // state.
                    for (int i = 1; i <= 3; i ++)
                    {
                        skills[i].CheckMPEnough();
                    }
                }
            }
            else
            {
                // A cancelled release clears the lockJoystickForSkill flag that may have been set
                // just above.
                myHero.lockJoystickForSkill = false;
            }
        }

        // The cancel button is visible only while a skill is held, and each press resets its
        // highlight.
        btnCancel.gameObject.SetActive(down);
        if (down)
        {
            btnCancelQuan.enabled = false;
        }
    }

    internal void LockAllCtrl(bool b)
    {
        for (int i = 0; i < skills.Length; i ++)
        {
            skills[i].Lock(b);
        }
    }
    
    /// <summary>
    /// Closes every button's joystick and info panel.
    /// </summary>
    internal void HideAllInfoPanel()
    {
        for (int i = 0; i < skills.Length; i++) {
            skills[i].StopJoystick();
            skills[i].HideSkillInfoPanel();
        }
    }

    //After skill up to cancel skill
    public void CancelSkill()
    {
        // During a held skill, the next release skips the cast, and btnCancelQuan shows the cancel
        // state.
        cancelSkill = true;
        btnCancelQuan.enabled = true;
    }

    public void ResumeSkill()
    {
        // Undoes CancelSkill, so the release casts again.
        cancelSkill = false;
        btnCancelQuan.enabled = false;
    }
}

/*
 * Drives one skill button in the battle HUD. It greys the button out and counts down a per-second
 * cooldown, follows the hero's mana, plays the ready and click effects, and turns a drag on the
 * button into an aim direction for the hero's range indicators. Awake reads the skill number from
 * the last character of the object's name and hides the effects and joystick. Start captures the
 * canvas scaling that OnDrag needs. HeroCtrlUI calls StartJoystick, StopJoystick, StartCD,
 * CheckMPEnough and the info-panel methods, and Update advances the cooldown and long-press timers
 * each frame.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using SoltaRen;

public class BtnSkill : MonoBehaviour, IDragHandler, IEventSystemHandler
{
	/// <summary>
	/// Its colour is tinted together with border: white means usable, 50% grey means disabled.
	/// </summary>
	public Image icon;
	/// <summary>
	/// Update uses this label without a null check whenever cdTime is positive.
	/// </summary>
	public Text cd;
    /// <summary>
    /// Two ring effects that PlayerCDEff fades and scales when the skill becomes usable again.
    /// </summary>
    public Transform cdEff1, cdEff2;
    /// <summary>
    /// Template that PlayerClickEff clones for each click; the template itself stays inactive.
    /// </summary>
    public GameObject cliclEff;
    public Image lockIcon;

    /// <summary>
    /// OnDrag subtracts its anchored position to make the drag relative to the button, and the info
    /// panel is parented to it.
    /// </summary>
    public RectTransform trans;
    public RectTransform joystick;
    public RectTransform joystickBar;

    private Image border;
    /// <summary>
    /// True only between StartJoystick and StopJoystick; OnDrag ignores drags at other times.
    /// </summary>
    private bool joystickActive = false;

	/// <summary>
	/// Remaining cooldown in whole seconds; 0 or less means ready.
	/// </summary>
	private int cdTime = 0;
	/// <summary>
	/// Seconds accumulated toward the next one-second decrement of cdTime.
	/// </summary>
	private float cdTimer = 0;

	private ButtonEvent buttonEvent;

    /// <summary>
    /// Largest knob offset in canvas units; for example, a 200-wide joystick at scale 1 gives 100.
    /// </summary>
    private float maxDistance = 0;
    /// <summary>
    /// Canvas units per screen pixel; for example, a reference height of 1080 on a 720-pixel screen
    /// gives 1.5.
    /// </summary>
    private float screenSizeRate;
    /// <summary>
    /// Screen width in canvas units; for example, 1080 × 1920 / 1080 = 1920.
    /// </summary>
    private float screenUIWidth;
    /// <summary>
    /// Parsed from the name in Awake, so it stays 0 when setButtonParam is false.
    /// </summary>
    private int skillNum;

    //Press button to listen skill info
    public bool setButtonParam = true;
    private float pressBtnSkillTime = 1f;
    /// <summary>
    /// Counts down from pressBtnSkillTime after a press, and a positive value means a long press is
    /// pending. HideSkillInfoPanel and OnDrag set it to -1 to cancel.
    /// </summary>
    private float pressBtnSkillTimer = 0;

    /// <summary>
    /// At most one panel per button; it is destroyed on hide or before a replacement is created.
    /// </summary>
    internal GameObject skillInfoPanel;

	void Awake()
	{
        trans = GetComponent<RectTransform>();
        border = GetComponent<Image>();

        // The rings start fully transparent so the ready effect stays invisible until PlayerCDEff
        // fades them in.
        if (cdEff1)
            BTween.Alpha(cdEff1, 0);
	    if (cdEff2)
            BTween.Alpha(cdEff2, 0);
        if (cliclEff)
            cliclEff.SetActive(false);

		buttonEvent = GetComponent<ButtonEvent> ();

        if (setButtonParam)
        {
            // For example, a name ending in "2" gives "2" and skillNum 2; int.Parse throws if that
            // last character is not a digit.
            buttonEvent.stringParam = name.Substring(name.Length - 1, 1);//skill number from name
            skillNum = int.Parse(buttonEvent.stringParam);
        }

		if (cd) {
			cd.enabled = false;
			icon.color = border.color = Color.white;
		}
		if (lockIcon) {
			lockIcon.enabled = false;
		}

        if (joystick)
        {
            // With raycasts off on these images, the pointer keeps hitting this button, so its
            // OnDrag keeps receiving the drag.
            joystick.GetComponent<Image>().raycastTarget = false;
            joystickBar.GetComponent<Image>().raycastTarget = false;

            maxDistance = joystick.sizeDelta.x * 0.5f * joystick.localScale.x;
            ShowJoystick(false);
        }
	}

    void Start()
    {
        var scaler = GameObject.FindObjectOfType(typeof(CanvasScaler)) as CanvasScaler;
        screenSizeRate = scaler.referenceResolution.y / Screen.height;
        screenUIWidth = scaler.referenceResolution.y * Screen.width / Screen.height;
    }

	/// <summary>
	/// Per-frame cooldown countdown and long-press detection.
	/// </summary>
	void Update()
	{
		if (cdTime > 0) {
			// Runs once at the start of each cooldown, because the label is enabled here and only
			// hidden again when the cooldown ends.
			if(!cd.enabled) {
				cd.enabled = true;
                icon.color = border.color = new Color(0.5f, 0.5f, 0.5f);

				cd.text = cdTime+"";
				buttonEvent.isActive = false;
			}

			cdTimer += Time.deltaTime;
			// cdTimer resets to 0 rather than subtracting 1, so any overshoot is dropped.
			// StartCD(3) therefore shows 3, 2, 1, then hides after about three seconds.
			if(cdTimer >= 1f) {
				cdTimer = 0;

				cdTime--;
				cd.text = cdTime+"";

				if(cdTime <= 0) {
					cd.enabled = false;

					// The button re-enables only if mana covers the cost. Otherwise it stays grey
					// until CheckMPEnough finds enough mana.
					if(Player.MyHero.playerProperties.MP >= Player.MyHero.playerProperties.NeedMP(skillNum)) {
						icon.color = border.color = Color.white;
						buttonEvent.isActive = true;
                        PlayerCDEff();
					}
				}
			}
		}

        //Long press to get skill info
        if (pressBtnSkillTimer > 0) {
            // Opens the panel once after the hold time; the timer then stays at or below zero, so
            // it does not repeat.
            pressBtnSkillTimer -= Time.deltaTime;
            if (pressBtnSkillTimer <= 0) {
                ShowSkillIntrodution();
            }
        }
        // Runs every frame. Any qualifying release calls HideSkillInfoPanel, which also cancels a
        // pending long press.
        HideSkillInfoPanelListen();
	}

    /// <summary>
    /// HeroCtrlUI calls this on each skill button after every cast, since casting spends mana. The
    /// button re-enables, with the ready effect, when mana suffices, it is inactive and the
    /// cooldown is over; it greys out when mana falls short.
    /// </summary>
    internal void CheckMPEnough()
    {
        if (MPEnough())
        {
            if (!buttonEvent.isActive && cdTime <= 0)
            {
                PlayerCDEff();

                icon.color = border.color = Color.white;
                buttonEvent.isActive = true;
            }
        }
        else if (buttonEvent.isActive)
        {
            icon.color = border.color = new Color(0.5f, 0.5f, 0.5f);
            buttonEvent.isActive = false;
        }
    }

    internal void SetIcon(string heroId, int skillNum) {
        var sprite = HeroResources.SkillIconSprite(heroId, skillNum);
        icon.sprite = sprite;
    }

	/// <summary>
	/// defaultRadian is the initial aim from HeroCtrlUI, where 0 faces world +z.
	/// </summary>
	internal void StartJoystick (float defaultRadian)
	{
		ShowJoystick (true, defaultRadian);
	}

    internal void StopJoystick()
    {
        ShowJoystick(false);
    }

    /// <summary>
    /// Focus changes clear the joystick and indicators so an interrupted drag does not leave them
    /// on screen.
    /// </summary>
    void OnApplicationFocus(bool focusStatus)
    {
        ShowJoystick(false);
    }

	/// <summary>
	/// Recentres the knob, looks up the skill's combat type, attack radius and spell range by
	/// stringParam, then shows or clears the hero's indicators. When hiding, the zero values are
	/// passed only to clear. A parameter other than "1" to "3" keeps the defaults: SkillArrow with
	/// radius 0.
	/// </summary>
	private void ShowJoystick(bool b, float defaultRadian = 0)
    {
        if (joystick)
        {
            joystickBar.anchoredPosition = Vector2.zero;

            var atkRadius = 0f;
            var spellRange = 0f;
            var combatType = ActorCombat.Type.SkillArrow;

            if (b)
            {
                switch (buttonEvent.stringParam)
                {
                    case "1":
                        combatType = Player.MyHero.actorCombat.skill1.type;
                        atkRadius = Player.MyHero.playerProperties.AttackRadius(StateController.StateEnum.Skill1);
                        spellRange = Player.MyHero.playerProperties.SpellRange(StateController.StateEnum.Skill1);
                        break;
                    case "2":
                        combatType = Player.MyHero.actorCombat.skill2.type;
                        atkRadius = Player.MyHero.playerProperties.AttackRadius(StateController.StateEnum.Skill2);
                        spellRange = Player.MyHero.playerProperties.SpellRange(StateController.StateEnum.Skill2);
                        break;
                    case "3":
                        combatType = Player.MyHero.actorCombat.skill3.type;
                        atkRadius = Player.MyHero.playerProperties.AttackRadius(StateController.StateEnum.Skill3);
                        spellRange = Player.MyHero.playerProperties.SpellRange(StateController.StateEnum.Skill3);
                        break;
                }
            }
            // A fixed skillRangePosDis of 4 is used here; OnDrag replaces it with a drag-scaled
            // distance.
            OnAtkDirectionUpdate(b, atkRadius, spellRange, 4, defaultRadian, combatType);

			joystick.gameObject.SetActive(b);
			joystickActive = b;
		}
	}

    //CD effect
    private void PlayerCDEff()
    {
        // Each ring first snaps to transparent and small, then fades in and grows over 0.1 s. The
        // grow tween's callback starts the 1.2 s fade-out, while the two rings turn 30° in
        // opposite directions over 1.5 s.
        BTween.Alpha(cdEff1, 0);
        BTween.Scale(cdEff1, Vector3.one * 0.75f);
        var time = 0.1f;
        BTween.Alpha(cdEff1, 1, time);
        BTween.Scale(cdEff1, Vector3.one * 1.1f, time, PlayerCDEff1Out);
        BTween.Rotate(cdEff1, new Vector3(0, 0, cdEff1.localEulerAngles.z + 30), 1.5f, false);

        BTween.Alpha(cdEff2, 0);
        BTween.Scale(cdEff2, Vector3.one * 0.7f);
        BTween.Alpha(cdEff2, 1, time);
        BTween.Scale(cdEff2, Vector3.one * 2, time, PlayerCDEff2Out);
        BTween.Rotate(cdEff2, new Vector3(0, 0, cdEff2.localEulerAngles.z - 30), 1.5F, false);
    }

    /// <summary>
    /// Runs when the 0.1 s grow-in of the first ring completes.
    /// </summary>
    private void PlayerCDEff1Out()
    {
        BTween.Alpha(cdEff1, 0, 1.2f);
    }

    private void PlayerCDEff2Out()
    {
        BTween.Alpha(cdEff2, 0, 1.2f);
        BTween.Scale(cdEff2, Vector3.one * 0.5f, 1.2f);
    }

    //Click effect
    internal void PlayerClickEff()
    {
        // The clone sits under the template's parent with its local layout kept, then grows and
        // fades for 0.5 s before being destroyed. Because each click gets its own copy, effects
        // can overlap.
        var eff = Instantiate(cliclEff);
        eff.SetActive(true);
        eff.transform.SetParent(cliclEff.transform.parent, false);
        BTween.Scale(eff.transform, Vector3.one * 1.2f, 0.5f);
        BTween.Alpha(eff.transform, 0, 0.5f);
        Destroy(eff, 0.5f);
    }

    internal bool MPEnough()
    {
        return Player.MyHero.playerProperties.MP >= Player.MyHero.playerProperties.NeedMP(skillNum);
    }

	internal bool CDEnough ()
	{
		return cdTime <= 0;
	}

	/// <summary>
	/// Charges the skill's mana and starts the cooldown; the next Update sees cdTime &gt; 0 and
	/// greys the button out.
	/// </summary>
	internal void StartCD(int time)
	{
		cdTime = time;
        Player.MyHero.playerProperties.SetMPDamage(skillNum);
	}

    /// <summary>
    /// Unlocking re-enables the button only if no cooldown is running; lockIcon must be assigned,
    /// unlike icon.
    /// </summary>
    internal void Lock(bool b)
    {
        lockIcon.enabled = b;
        if (b)
        {
            buttonEvent.isActive = false;
            if (icon)
                icon.color = border.color = new Color(0.5f, 0.5f, 0.5f);
        }
        else
        {
            if (cdTime <= 0)
            {
                if (icon)
                    icon.color = border.color = Color.white;
                buttonEvent.isActive = true;
            }
        }
    }

    /// <summary>
    /// HeroCtrlUI calls this on a skill press to arm the long-press timer.
    /// </summary>
    internal void OnDownSkillInfoListen()
    {
        pressBtnSkillTimer = pressBtnSkillTime;
    }

    /// <summary>
    /// In the editor, any left mouse release closes the panel. On device, a single ended touch
    /// closes it. With several touches, only one ending on the right half closes it, for example x
    /// &gt; 960 on a 1920-wide screen.
    /// </summary>
    private void HideSkillInfoPanelListen()
    {
        if (Application.isEditor)
        {
            if (Input.GetMouseButtonUp(0))
            {
                HideSkillInfoPanel();
            }
            return;
        }

        //Mobile
        if (Input.touchCount == 1)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                HideSkillInfoPanel();
            }
            return;
        }

        // Reached with zero touches, since the single-touch case returned above.
        if (Input.touchCount <= 1)
        {
            return;
        }

        for (int i = 0; i < Input.touchCount; i++)
        {
            if (Input.GetTouch(i).phase == TouchPhase.Ended)
            {
                if (Input.GetTouch(i).position.x > Screen.width * 0.5f)
                {
                    HideSkillInfoPanel();
                }
            }
        }
    }

    internal void HideSkillInfoPanel()
    {
        // Setting -1 also cancels a pending long press; with no panel open, that is all this does.
        pressBtnSkillTimer = -1;
        if (skillInfoPanel)
        {
            Destroy(skillInfoPanel);
            skillInfoPanel = null;
        }
    }

    /// <summary>
    /// Acts only while NetRoom.instance exists. Arrow and fan skills show a range circle of
    /// atkRadius. Free-range skills show a circle of spellRange plus a marker skillRangePosDis
    /// along radian. Other types show nothing, and hiding clears all four indicators.
    /// </summary>
    private void OnAtkDirectionUpdate(bool isActive, float atkRadius, float spellRange, float skillRangePosDis, float radian, ActorCombat.Type combatType)
    {
        if (NetRoom.instance != null)
        {
            Player myHero = Player.MyHero;

            if (isActive)
            {
                if (combatType == ActorCombat.Type.SkillArrow)
                {
                    myHero.ShowAtkRange(true, atkRadius);
                    myHero.ShowSkillArrow(true, atkRadius, radian);
                }
                else if (combatType == ActorCombat.Type.SkillFan)
                {
                    myHero.ShowAtkRange(true, atkRadius);
                    myHero.ShowSkillFan(true, atkRadius, radian);
                }
                else if (combatType == ActorCombat.Type.SkillFreeRange)
                {
                    myHero.ShowAtkRange(true, spellRange);
                    myHero.ShowSkillRange(true, atkRadius, skillRangePosDis, radian);
                }
            }
            else
            {
                if (myHero)
                {
                    myHero.ShowAtkRange(false, 0);
                    myHero.ShowSkillArrow(false, 0, 0);
                    myHero.ShowSkillFan(false, 0, 0);
                    myHero.ShowSkillRange(false, 0, 0, 0);
                }
            }
        }
    }

    /// <summary>
    /// Replaces any open panel, so only one exists per button, and places it at a fixed (-600, 80)
    /// offset under the button.
    /// </summary>
    private void ShowSkillIntrodution()
    {
        if (skillInfoPanel)
        {
            Destroy(skillInfoPanel);
        }
        skillInfoPanel = Instantiate(UIBattle.instance.heroCtrlUI.skillInfoPanelPrefab) as GameObject;
        skillInfoPanel.transform.SetParent(trans);
        skillInfoPanel.transform.localScale = Vector3.one;
        skillInfoPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(-600, 80);
        skillInfoPanel.GetComponent<SkillInfoPanel>().SetSkillInfo(Player.MyHero.playerProperties.GetSkill(skillNum));
    }

    #region IDragHandler implementation
    /// <summary>
    /// Converts the pointer to canvas units relative to the button, clamps it to the ring, then
    /// derives the aim.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
        if (joystickActive)
        {
            // A drag cancels a pending long press, so aiming never opens the info panel.
            pressBtnSkillTimer = -1;
            var pos = eventData.position * screenSizeRate;
            // x is measured from the right edge. For example, pixel (1800, 200) on a 1920×1080
            // screen with reference height 1080 becomes (-120, 200).
            pos.x -= screenUIWidth;

            joystickBar.anchoredPosition = pos - trans.anchoredPosition;

            var dist = Vector2.Distance(joystickBar.anchoredPosition, Vector2.zero);
            if (dist >= maxDistance)
            {
                // Scales the offset back onto the rim, for example (150, 0) with maxDistance 100
                // becomes (100, 0).
                joystickBar.anchoredPosition = joystickBar.anchoredPosition * maxDistance / dist;
            }

            //Calculate radian
            if (joystickBar.anchoredPosition.magnitude > 0.01f)
            {
                // Camera yaw in radians plus π/2, minus the knob's screen angle. With yaw 0 and
                // the knob straight up, this gives π/2 − π/2 = 0, matching HeroCtrlUI's atan2(dx,
                // dz), where 0 faces +z.
                var radian = (UIBattle.instance.cameraTrans.eulerAngles.y + 90f) / 180 * Mathf.PI - Mathf.Atan2(joystickBar.anchoredPosition.y, joystickBar.anchoredPosition.x);
                
                var atkRadius = 0f;
                var skillRange = 0f;
                var combatType = ActorCombat.Type.SkillArrow; ;

                switch (buttonEvent.stringParam)
                {
                    case "1":
                        combatType = Player.MyHero.actorCombat.skill1.type;
                        atkRadius = Player.MyHero.playerProperties.AttackRadius(StateController.StateEnum.Skill1);
                        skillRange = Player.MyHero.playerProperties.SpellRange(StateController.StateEnum.Skill1);
                        break;
                    case "2":
                        combatType = Player.MyHero.actorCombat.skill2.type;
                        atkRadius = Player.MyHero.playerProperties.AttackRadius(StateController.StateEnum.Skill2);
                        skillRange = Player.MyHero.playerProperties.SpellRange(StateController.StateEnum.Skill2);
                        break;
                    case "3":
                        combatType = Player.MyHero.actorCombat.skill3.type;
                        atkRadius = Player.MyHero.playerProperties.AttackRadius(StateController.StateEnum.Skill3);
                        skillRange = Player.MyHero.playerProperties.SpellRange(StateController.StateEnum.Skill3);
                        break;
                }
                // The free-range marker distance scales with knob travel; for example, spell range
                // 10 with the knob halfway out gives 5.
                OnAtkDirectionUpdate(true, atkRadius, skillRange, skillRange * Vector2.Distance(joystickBar.anchoredPosition, Vector2.zero) / maxDistance, radian, combatType);
            }
        }
    }
    #endregion
}

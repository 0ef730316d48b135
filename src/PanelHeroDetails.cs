/*
 * Shows one hero from the shared hero store, with its name and role images, stats, three skill
 * icons and a live 3D model, and lets the player step to neighbouring heroes or activate the one
 * shown. SetHeroIndex drives everything: it stores the index, calls UpdateWithHeroData to refill
 * the widgets and swap the model, then syncs the next/prev buttons. The index is static, so it
 * outlives a destroyed panel and lets ShouldResumeShowingHero and ResumeShowingHero bring back the
 * last hero until ClearHero forgets it. A skill info popup stays open only while the skill icon
 * that opened it is held.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelHeroDetails : MonoBehaviour {

    public Image heroTitle;
    public Image heroRole;
	public GameObject nextHeroButton;
	public GameObject prevHeroButton;
	public GameObject activateButton;

    public Text hpText;
    public Text hpRecoverText;
    public Text attackPowerText;
    public Text attackRangeText;
    public Text attackSpeedText;
    public Text moveSpeedText;
    public Text mpText;
    public Text mpRecoverText;
    public Text magicPowerText;
    public Text magicResistanceText;
    public Text armorText;

    public Image skill1;
    public Image skill2;
    public Image skill3;
    public SkillInfoPanel skillInfoPanel;

    public Transform heroRoot;
    private GameObject heroModel;

    public GameObject waitingPanelPrefab;

    void Start() {
		// The popup starts hidden and is shown only by OnSkillIconTouchDown.
		skillInfoPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows both arrows so SetHeroIndex can hide the ones at an end; SetHeroIndex only toggles
    /// them at the edge indices, so a direct jump needs this first.
    /// </summary>
    public void Reset() {
        nextHeroButton.SetActive(true);
        prevHeroButton.SetActive(true);
    }

    public bool ShouldResumeShowingHero() {
        // Stays true after any SetHeroIndex until ClearHero, even across panel instances, because
        // the index is static.
        return currentHeroIndex >= 0;
    }

    public void ResumeShowingHero() {
        Reset();
        SetHeroIndex(currentHeroIndex);
    }

    public void ClearHero() {
        currentHeroIndex = -1;
    }

    /*******************
     *  event listening functions
     *******************/
    public void OnBtnNextHero() {
        int index = currentHeroIndex + 1;
        int count = SoltaRen.HeroInfoStore.instance.allHeroes.Length;
        // For example, with 5 heroes at index 4, index 5 is not below 5, so only a warning is
        // logged.
        if (index < count) {
            SetHeroIndex(index);
        } else {
            Debug.LogWarning("To next hero: index out of range!");
        }
    }

    public void OnBtnPrevHero() {
        int index = currentHeroIndex - 1;
        // Stops at index 0; stepping back from 0 only logs a warning.
        if (index >= 0) {
            SetHeroIndex(index);
        } else {
            Debug.LogWarning("To next hero: index out of range!");
        }
    }

	public void OnBtnActivateHero() {
		if (waitingPanelPrefab) {
			GameObject g = Instantiate(waitingPanelPrefab) as GameObject;
			if (g) {
				// The waiting panel is attached to this panel's parent, not to this panel, with
				// local placement kept (false).
				g.transform.SetParent(gameObject.transform.parent, false);
			}
		}
		// The static field is set before ActivateHero so the activating screen can read the chosen
		// hero.
		UIActivatingHero.heroToActivate = GetCurrentHeroInfo();
		GameStateCtrl.instance.ActivateHero();
	}

    public SoltaRen.HeroInfo GetCurrentHeroInfo() {
        // Needs a valid index; the initial or cleared value of -1 cannot be used here.
        return SoltaRen.HeroInfoStore.instance.allHeroes[currentHeroIndex];
    }


    /*******************
     *  private functions
     *******************/
    private static int currentHeroIndex = -1;
    /// <summary>
    /// The index of the skill icon whose popup is open, or -1 when none is open.
    /// </summary>
    private int currentSkillIconIndex = -1;

    public void SetHeroIndex(int index) {
        currentHeroIndex = index;
        UpdateWithHeroData();

        // let the next & prev btn visibility synchronized with current index
        int allCount = SoltaRen.HeroInfoStore.instance.allHeroes.Length;
        // Only the edge and next-to-edge indices change button state. Next/prev move one step, so
        // they always pass the next-to-edge index before an end. For example, with 5 heroes, index
        // 4 hides next, and stepping back to 3 (allCount - 2) shows it again. With a single hero,
        // index 0 hides both buttons.
        if (index == 0) {
            // first card of many
            prevHeroButton.SetActive(false);
        } else if (index == 1) {
            // second card of many
            prevHeroButton.SetActive(true);
        }
        if (index == allCount - 1) {
            // last card of many
            nextHeroButton.SetActive(false);
        } else if (index == allCount - 2) {
            // second last card of many
            nextHeroButton.SetActive(true);
        }
    }

    private void UpdateWithHeroData() {
        SoltaRen.HeroInfo info = GetCurrentHeroInfo();
        string heroID = info.heroID;
        heroTitle.sprite = SoltaRen.HeroResources.NameSprite(heroID);
        heroRole.sprite = SoltaRen.HeroResources.RoleTextSprite(heroID);

        SoltaRen.HeroProperties prop = info.properties;
        // F0 shows whole numbers; the two per-second recovery rates use F1 for one decimal.
        hpText.text = prop.maxHP.ToString("F0");
        hpRecoverText.text = prop.hpRecoverPerSecond.ToString("F1");
        attackPowerText.text = prop.attackPower.ToString("F0");
        attackRangeText.text = prop.attackRange.ToString("F0");
        attackSpeedText.text = prop.attackSpeed.ToString("F0");
        moveSpeedText.text = prop.moveSpeed.ToString("F0");
        mpText.text = prop.maxMP.ToString("F0");
        mpRecoverText.text = prop.mpRecoverPerSecond.ToString("F1");
        magicPowerText.text = prop.magicPower.ToString("F0");
        magicResistanceText.text = prop.magicResistance.ToString("F0");
        armorText.text = prop.armor.ToString("F0");

        // Sprite lookups use skill numbers 1 to 3, while OnSkillIconTouchDown indexes the skills
        // array from 0.
        skill1.sprite = SoltaRen.HeroResources.SkillIconSprite(heroID, 1);
        skill2.sprite = SoltaRen.HeroResources.SkillIconSprite(heroID, 2);
        skill3.sprite = SoltaRen.HeroResources.SkillIconSprite(heroID, 3);

        // The previous model is destroyed first, so heroRoot holds at most one model.
        if (heroModel != null) {
            Destroy(heroModel);
            heroModel = null;
        }

        // reset hero model direction
        ResetHeroRoot();

        GameObject heroPrefab = SoltaRen.HeroResources.ModelPrefab(heroID);
        if (heroPrefab) {
            heroModel = Instantiate(heroPrefab) as GameObject;
            if (heroModel) {
                // The prefab must carry Player, ActorCombat and StateController; otherwise these
                // calls fail on a null component.
                heroModel.GetComponent<Player>().RoomShow(false);
                heroModel.GetComponent<ActorCombat>().PlayRandomSound();
                heroModel.GetComponent<StateController>().RandomAnimationOffline();
                Transform trans = heroModel.transform;
                trans.SetParent(heroRoot, false);
                // Zeroed local position and rotation and unit scale place the model exactly on
                // heroRoot's pivot and facing.
                trans.localPosition = Vector3.zero;
                trans.localEulerAngles = Vector3.zero;
                trans.localScale = Vector3.one;

                SyncTransform sync = heroModel.GetComponent<SyncTransform>();
                // When the model has a SyncTransform, it is switched off for this preview.
                if (sync) {
                    sync.enabled = false;
                }
            }
        }

		if (activateButton) {
			// The activate button appears only for heroes the account has not activated yet.
			activateButton.SetActive(
				!SoltaRen.Account.instance.IsHeroActivated(info));
		}
    }

    // See "Prefabs/HeroDetails/PanelHeroDetails":
    // Camera look from (RoomShow frame)(HeroModel(Name(HeroRoot))) to direction (0, 0, - 30)
    // So we need face the camera.
    private void ResetHeroRoot() {
        // Y = 180 turns the root half around so the model faces the camera described above.
        heroRoot.localEulerAngles = new Vector3(0.0f, 180.0f, 0.0f);
    }

    public void OnSkillIconTouchDown(int index) {
        // Only the first pressed icon opens the popup; presses on other icons while it is open are
        // ignored.
        if (currentSkillIconIndex == -1) {
            skillInfoPanel.gameObject.SetActive(true);
            skillInfoPanel.SetSkillInfo(GetCurrentHeroInfo().skills[index]);
            currentSkillIconIndex = index;
        }
    }

    public void OnSkillIconTouchUp(int index) {
        // Only releasing the icon that opened the popup closes it, so a stray release from another
        // finger leaves it open.
        if (index == currentSkillIconIndex) {
            skillInfoPanel.gameObject.SetActive(false);
            currentSkillIconIndex = -1;
        }
    }

}

/*
 * Fills a popup with one skill's name, cooldown, MP cost, description and up to two type icons,
 * then resizes the popup to fit the description. The first icon shows the damage type, or the
 * control icon when the skill deals no damage. The second icon is used only for control when a
 * damage type already occupies the first. The text height must be adjusted before the panel size,
 * because the panel height is derived from it.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillInfoPanel : MonoBehaviour {

    public Text skillName;
    public Image skillType0;
    public Image skillType1;
    public Text skillCD;
    public Text skillCost;
    public Text skillDetails;

    public Sprite physicalSprite;
    public Sprite magicalSprite;
    public Sprite realSprite;
    public Sprite controlSprite;

    public void SetSkillInfo(SoltaRen.HeroSkill skill) {
        skillName.text = skill.name;

        // Cooldown and cost are rounded to whole numbers with F0.
        skillCD.text = "CD:  " + skill.coolDownTime.ToString("F0") + " 秒";
        skillCost.text = "法术消耗:  " + skill.mpCost.ToString("F0");

        skillDetails.text = skill.description;

        // With no damage type, the control marker moves into the first slot, so the second slot is
        // always hidden.
        if (skill.damageType == SoltaRen.HeroSkill.kDamageTypeNone) {
            if (skill.hasControlEffect) {
                skillType0.gameObject.SetActive(true);
                skillType0.sprite = controlSprite;
            } else {
                skillType0.gameObject.SetActive(false);
            }
            skillType1.gameObject.SetActive(false);
        } else {
            // The first slot is shown even for an unknown damage type; it then keeps its previous
            // sprite and an error is logged.
            skillType0.gameObject.SetActive(true);
            if (skill.damageType == SoltaRen.HeroSkill.kDamageTypePhysical) {
                skillType0.sprite = physicalSprite;
            } else if (skill.damageType == SoltaRen.HeroSkill.kDamageTypeMagical) {
                skillType0.sprite = magicalSprite;
            } else if (skill.damageType == SoltaRen.HeroSkill.kDamageTypeReal) {
                skillType0.sprite = realSprite;
            } else {
                Debug.LogError("Unhandled skill damage type: " + skill.damageType);
            }

            if (skill.hasControlEffect) {
                skillType1.gameObject.SetActive(true);
                skillType1.sprite = controlSprite;
            } else {
                skillType1.gameObject.SetActive(false);
            }
        }

        // This must run first: AdjustPanelToFitContent reads the description's new height.
        Fancy.TextUtilities.AdjustTransformHeightToFitText(skillDetails);
        AdjustPanelToFitContent();
    }

    private void AdjustPanelToFitContent() {
        RectTransform skillDetailsRT = skillDetails.GetComponent<RectTransform>();
        RectTransform panelRT = GetComponent<RectTransform>();
        Vector2 sizeDelta = panelRT.sizeDelta;
        // Height is the description's distance from the top, plus its height, plus a 10-unit
        // margin. For example, y = -120 and height 80 give 210.
        sizeDelta.y = Mathf.Abs(skillDetailsRT.anchoredPosition.y) + skillDetailsRT.sizeDelta.y + 10.0f;
        panelRT.sizeDelta = sizeDelta;
    }

}

/*
 * A bar (HP/MP) shown by the fill amount of an Image, with an optional shadow bar that trails a
 * falling value and catches up over time, so a loss stays visible for a moment.
 */
using UnityEngine;
using UnityEngine.UI;

public class BSlider : MonoBehaviour
{
    public Image bar;
    public Image shadow;
    //影子每秒追赶的比例
    public float shadowSpeed = 0.5f;

    private float value = 1f;

    public void SetValue(float value)
    {
        this.value = value;
        bar.fillAmount = value;
        if (shadow && shadow.fillAmount < value)
        {
            shadow.fillAmount = value;
        }
    }

    //影子立即跟上当前值
    public void InitShadow()
    {
        if (shadow)
        {
            shadow.fillAmount = value;
        }
    }

    void Update()
    {
        if (shadow && shadow.fillAmount > value)
        {
            shadow.fillAmount = Mathf.MoveTowards(shadow.fillAmount, value, shadowSpeed * Time.deltaTime);
        }
    }
}

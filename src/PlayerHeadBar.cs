/*
 * A head-up bar that follows an actor on screen and shows its name, HP, MP and one debuff
 * countdown. Each frame, Update projects the actor's head point through the battle camera onto a
 * 1920 by 1080 canvas, and pushes HP or MP to the sliders only when they differ from the cached
 * values. SetPlayer binds the actor and the bar height. SetHPMax and SetMPMax must run before
 * SetHP and SetMP, or those log an error instead of updating. SetHPMax also rebuilds divider
 * lines, one per 1000 max HP.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerHeadBar : MonoBehaviour
{
    public Text nameText;
    public BSlider hpSlider;
    public BSlider mpSlider;

    //血线超过1000生成
    public GameObject line;
    private float hpMax = 0;
    private float hp = 0;
    private float mpMax = 0;
    /// <summary>
    /// Cached MP, compared each frame with the actor's MP so SetMP runs only on a change.
    /// </summary>
    private float mp;
    private GameObject[] lines;
    private Actor actor;
    private RectTransform trans;

    //debuff
    public Slider debuffSlider;
    public Image debuffImage;
    float debuffTime;
    float debuffTimer;

    //血条高度
    float height;

    /// <summary>
    /// HP per divider line; RefreshLines draws floor(hpMax / cell) lines.
    /// </summary>
    float cell = 1000;

    void Awake()
    {
        trans = GetComponent<RectTransform>();

        if (debuffSlider)
        {
            debuffSlider.gameObject.SetActive(false);
        }
    }

    void Update()
    {
        if (actor)
        {
            var p = UIBattle.instance.mainCamera.WorldToViewportPoint(actor.trans.position + new Vector3(0, height, 0));
            // Maps viewport 0 to 1 onto a centred 1920 by 1080 space. For example, viewport (0.5,
            // 0.5) lands at (0, 0) and (1, 1) at (960, 540).
            trans.anchoredPosition = new Vector2(p.x * 1920 - 960, p.y * 1080 - 540);

            if (hp != actor.actorProperties.HP)
            {
                SetHP(actor.actorProperties.HP);
            }
            if (mp != actor.actorProperties.MP)
            {
                SetMP(actor.actorProperties.MP);
            }
        }

        if (debuffTimer > 0)
        {
            debuffTimer -= Time.deltaTime;
            if (debuffSlider)
            {
                // Fraction of the debuff left, falling from 1 to 0.
                debuffSlider.value = debuffTimer / debuffTime;
                if (debuffTimer <= 0)
                {
                    debuffSlider.gameObject.SetActive(false);
                }
            }
        }
    }

    internal void SetPlayer(Actor actor)
    {
        this.actor = actor;
        height = actor.actorProperties.headBarHeight;
    }

    internal void SetHP(float hp)
    {
        SetHP(hp, true);
    }

    /// <summary>
    /// With shadow false, InitShadow is called after the value is set; SetHPMax takes that path.
    /// </summary>
    internal void SetHP(float hp, bool shadow)
    {
        this.hp = hp;
        if (hpMax > 0)
        {
            hpSlider.SetValue(hp / hpMax);
            if (!shadow)
            {
                hpSlider.InitShadow();
            }
        }
        else
        {
            Debug.LogError("hpMax<=0");
        }
    }

    internal void SetHPMax(float hpMax)
    {
        this.hpMax = hpMax;

        // Reapplies the cached HP so the slider ratio reflects the new maximum.
        SetHP(hp, false);

        RefreshLines(hpMax);
    }

    internal void InitAllSlider()
    {
        hpSlider.SetValue(1);
        if (mpSlider)
        {
            mpSlider.SetValue(1);
        }
    }

    private void RefreshLines(float hpMax)
    {
        if (line)
        {
            if (lines != null)
            {
                //把除了自己的血线销毁
                for (int i = 1; i < lines.Length; i++)
                {
                    // Index 0 is the template line itself, so it is kept and reused.
                    Destroy(lines[i]);
                }
            }
            //计算要创建的个数，约hpmax/1000
            int lineCount = Mathf.FloorToInt(hpMax / cell);
            // The template is hidden when max HP is under one cell.
            line.SetActive(lineCount > 0);
            lines = new GameObject[lineCount];
            for (int i = 0; i < lineCount; i++)
            {
                if (i == 0)
                {
                    lines[i] = line;
                }
                else
                {
                    lines[i] = Instantiate(line);
                    lines[i].transform.SetParent(line.transform.parent,false);
                }
                //分割线设置为满血量所占长度
                float lineLength = 187;
                //设置分割线位置
                float offsetX = -lineLength * 0.5f + lineLength * cell / hpMax * (i + 1);
                // Example: hpMax 2500 gives 2 lines, at -93.5 + 187 × 1000 / 2500 × 1 = -18.7 and
                // -93.5 + 149.6 = 56.1, on a 187-wide bar centred at 0.
                lines[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(offsetX, 0);
            }
        }
    }

    internal void SetMP(float mp)
    {
        this.mp = mp;
        if (mpSlider)
        {
            if (mpMax > 0)
            {
                mpSlider.SetValue(mp / mpMax);
            }
            else
            {
                Debug.LogError("mpMax<=0");
            }
        }
    }

    internal void SetMPMax(float mpMax)
    {
        this.mpMax = mpMax;
        SetMP(mp);
    }

    internal void SetName(string name)
    {
        if (nameText)
        {
            nameText.text = name;
        }
    }

    internal void SetDebuffTime(string iconPath, float time)
    {
        if (time <= 0 || !debuffImage || !debuffSlider)
        {
            return;
        }
        Sprite sprite = Resources.Load<Sprite>(iconPath);
        //如果有找到资源
        if (sprite)
        {
            debuffImage.enabled = true;
            debuffImage.sprite = sprite;
        }
        else
        {
            //没有找到资源
            debuffImage.enabled = false;
        }

        debuffSlider.gameObject.SetActive(true);
        // A new call restarts the countdown and replaces the icon. A missing sprite hides the
        // image but still shows the slider.
        debuffTimer = debuffTime = time;
    }
}

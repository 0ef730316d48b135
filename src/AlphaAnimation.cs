/*
 * Fades the alpha of this object's Image, its MeshRenderer material's _TintColor, or both, every
 * frame. The alpha is kb.k times the sine of a growing angle plus kb.b. The kb values come from
 * BMath.GetKB once in Awake, so minAlpha and maxAlpha changed later have no effect.
 */
using UnityEngine;
using UnityEngine.UI;
using SoltaRen;
public class AlphaAnimation : MonoBehaviour
{
    public float minAlpha;
    public float maxAlpha = 1f;

    public float speed = 2f;

    private Image image;
    private MeshRenderer meshRenderer;

    private float radian;

    private BMath.KB kb;

    void Awake()
    {
        image = GetComponent<Image>();
        meshRenderer = GetComponent<MeshRenderer>();
        kb = BMath.GetKB(-1, minAlpha, 1, maxAlpha);
    }

    void Update()
    {
        if(image)
        {
            Color color = image.color;
            color.a = kb.k * Mathf.Sin(radian) + kb.b;
            image.color = color;
        }

        if(meshRenderer)
        {
            Color color = meshRenderer.material.GetColor("_TintColor");
            color.a = kb.k * Mathf.Sin(radian) + kb.b;
            meshRenderer.material.SetColor("_TintColor", color);
        }

        // The angle grows by speed radians per second, so with speed 2 one full sine cycle takes
        // about 3.14 seconds.
        radian += speed * Time.deltaTime;
    }
}

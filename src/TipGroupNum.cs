/*
 * Pops up a group number over the UI. The static ShowGroupNum creates the prefab under the Canvas
 * and sets its text. The instance then zooms and fades in, waits, zooms out while fading, and
 * finally destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;
using SoltaRen;

public class TipGroupNum : MonoBehaviour
{
    public BText bText;

    /// <summary>
    /// Cached in a static across calls; the object named "Canvas" is looked up only while no parent
    /// is cached.
    /// </summary>
    private static Transform parent;

    public static void ShowGroupNum(int num)
    {
        TipGroupNum groupNum = (Instantiate(Resources.Load("Prefabs/UI/TipGroupNum")) as GameObject).GetComponent<TipGroupNum>();

        groupNum.bText.SetText(num.ToString());

        if(!parent)
        {
            parent = GameObject.Find("Canvas").transform;
        }
        // Passing false keeps the prefab's local layout rather than its world position.
        groupNum.transform.SetParent(parent, false);
    }

    // Use this for initialization
    void Start ()
    {
        BTween.Scale(transform, Vector3.one * 3);
        BTween.Alpha(transform, 0);

        // Starts at three times size and transparent, shrinking to normal over 0.8 s while fading
        // in over 0.5 s.
        BTween.Scale(transform, Vector3.one, 0.8f, BTween.EaseType.BounceEaseOut);
        BTween.Alpha(transform, 1, 0.5f);

        Invoke("FadeOut", 2);
    }

    void FadeOut()
    {
        BTween.Scale(transform, Vector3.one * 5, 0.5f, BTween.EaseType.BackEaseIn);
        // Once the fade finishes, DestroySelf removes the tip.
        BTween.Alpha(transform, 0, 0.5f, DestroySelf);
    }

    void DestroySelf()
    {
        Destroy(gameObject);
    }
}

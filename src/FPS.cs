/*
 * Counts Update calls and once a second writes the total to a UI text and resets it; the object
 * starts inactive and Show toggles it.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPS : MonoBehaviour
{
    public static FPS instance;

    public Text text;
    private int frame;

    void Awake()
    {
        instance = this;
        gameObject.SetActive(false);
    }

    void Start()
    {
        InvokeRepeating("RefreshFPS", 1f, 1f);
    }

    void Update()
    {
        frame++;
    }

    void RefreshFPS()
    {
        text.text = "FPS:" + frame;
        frame = 0;
    }

    public void Show(bool b)
    {
        if (gameObject.activeInHierarchy != b)
        {
            gameObject.SetActive(b);
        }
    }
}

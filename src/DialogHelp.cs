/*
 * Shows a help dialog prefab under the scene's canvas. Awake fills its text with a label and the
 * help address, and its buttons either open that address in a browser or destroy the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogHelp : MonoBehaviour
{
    private const string url = "http://www.cards.example/help";
    public Text text;

    internal static void Show()
    {
        var go = Instantiate(Resources.Load("Prefabs/UI/DialogHelp"), Vector3.zero, Quaternion.identity) as GameObject;
        go.transform.SetParent(FindObjectOfType<Canvas>().transform, false);
    }

    void Awake()
    {
        text.text = "AR卡片网址\n" + url;
    }

    public void Close()
    {
        Destroy(gameObject);
    }

    public void OpenURL()
    {
        Application.OpenURL(url);
    }
}

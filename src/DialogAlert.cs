/*
 * A message dialog with one close button: made from the given prefab under the Canvas, shows a
 * message (or a title and a content); closing destroys it and calls onClose.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogAlert : MonoBehaviour
{
    public Text title;
    public Text content;

    private Delegate0 onClose;

    public static DialogAlert Show(Object prefab, string message)
    {
        return Show(prefab, null, message, null);
    }

    public static DialogAlert Show(Object prefab, string title, string content)
    {
        return Show(prefab, title, content, null);
    }

    public static DialogAlert Show(Object prefab, string message, Delegate0 onClose)
    {
        return Show(prefab, null, message, onClose);
    }

    //title为null时保留预制体中的标题
    public static DialogAlert Show(Object prefab, string title, string content, Delegate0 onClose)
    {
        GameObject go = Instantiate(prefab) as GameObject;
        go.transform.SetParent(FindObjectOfType<Canvas>().transform, false);
        DialogAlert dialog = go.GetComponent<DialogAlert>();
        if (title != null)
        {
            dialog.title.text = title;
        }
        dialog.content.text = content;
        dialog.onClose = onClose;
        return dialog;
    }

    public void Close()
    {
        Destroy(gameObject);
        if (onClose != null)
        {
            onClose();
        }
    }
}

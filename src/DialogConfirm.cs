/*
 * A question dialog with confirm and cancel buttons: made from the given prefab under the Canvas;
 * either button destroys it and calls its callback, if any.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogConfirm : MonoBehaviour
{
    public Text message;

    private Delegate0 onConfirm;
    private Delegate0 onCancel;

    public static DialogConfirm Show(Object prefab, string message, Delegate0 onConfirm)
    {
        return Show(prefab, message, onConfirm, null);
    }

    public static DialogConfirm Show(Object prefab, string message, Delegate0 onConfirm, Delegate0 onCancel)
    {
        GameObject go = Instantiate(prefab) as GameObject;
        go.transform.SetParent(FindObjectOfType<Canvas>().transform, false);
        DialogConfirm dialog = go.GetComponent<DialogConfirm>();
        dialog.message.text = message;
        dialog.onConfirm = onConfirm;
        dialog.onCancel = onCancel;
        return dialog;
    }

    public void Confirm()
    {
        Destroy(gameObject);
        if (onConfirm != null)
        {
            onConfirm();
        }
    }

    public void Cancel()
    {
        Destroy(gameObject);
        if (onCancel != null)
        {
            onCancel();
        }
    }
}

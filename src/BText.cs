/*
 * A text shown through the Text component on the same object.
 */
using UnityEngine;
using UnityEngine.UI;

public class BText : MonoBehaviour
{
    public void SetText(string str)
    {
        GetComponent<Text>().text = str;
    }
}

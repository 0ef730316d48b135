/*
 * The VR mode's end prompt: shown a while after the battle ends; a tap then goes on to the
 * tower defense settlement, as the end view does in the other modes.
 */
using UnityEngine;

public class VROneMoreTime : MonoBehaviour
{
    internal static VROneMoreTime instance;

    public GameObject panel;

    private bool shown;

    void Awake()
    {
        instance = this;
        panel.SetActive(false);
    }

    void OnDestroy()
    {
        instance = null;
    }

    public void In(float delay)
    {
        Invoke("Show", delay);
    }

    void Show()
    {
        panel.SetActive(true);
        shown = true;
    }

    void Update()
    {
        if (shown && Input.GetMouseButtonDown(0))
        {
            shown = false;
            UIBattleTowerDefense.instanceTD.RequestExitGame();
        }
    }
}

/*
 * Runs the versus list on the hero selection screen. It holds the local and enemy entries, shows
 * title2 only in room modes, and spins a waiting icon while no opponent is present.
 */
using UnityEngine;
using UnityEngine.UI;
using SoltaRen;

public class VSList : MonoBehaviour
{
    public VSListItem vsListItem;
    public VSListItem vsListItemEnemy;

    public Transform waitingEnemysIcon;

    public GameObject title2;

    private void OnEnable()
    {
        vsListItemEnemy.gameObject.SetActive(false);
        title2.SetActive(GlobalVars.GetGameMode() != GameMode.TowerDefense && GlobalVars.GetGameMode() != GameMode.VR);
    }

    internal void ShowWaiting(bool b)
    {
        // The icon's parent is toggled, so the whole waiting group appears or disappears together.
        waitingEnemysIcon.parent.gameObject.SetActive(b);
    }

    void Update()
    {
        if(waitingEnemysIcon.gameObject.activeInHierarchy)
        {
            // Turns the icon at 100 degrees per second while it is visible.
            waitingEnemysIcon.Rotate(0, 0, -100 * Time.deltaTime);
        }
    }
}

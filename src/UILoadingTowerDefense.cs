/*
 * Loading screen for tower defense that waits one frame after Start, then asks the game state
 * controller to start the battle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UILoadingTowerDefense : MonoBehaviour
{
    void Start()
    {
        StartCoroutine("LoadTowerDefense");
    }

    IEnumerator LoadTowerDefense()
    {
        yield return 0;
        GameStateCtrl.instance.StartBattle();
    }
}

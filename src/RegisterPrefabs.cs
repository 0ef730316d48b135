/*
 * Registers the assigned prefabs with ClientScene once per process; the static flag makes later
 * instances skip, even with other prefabs.
 */
using UnityEngine;
using UnityEngine.Networking;

public class RegisterPrefabs : MonoBehaviour
{
    public GameObject[] prefabs;

    public static bool hasRegister = false;

    void Awake()
    {
        if (!hasRegister)
        {
            for (int i = 0; i < prefabs.Length; i++)
            {
                ClientScene.RegisterPrefab(prefabs[i]);
            }
            hasRegister = true;
        }
    }
}

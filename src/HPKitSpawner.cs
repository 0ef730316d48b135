/*
 * On the server only, creates one HPKit at a randomly chosen spawn point; HPKit reads both points
 * back from this component.
 */
using UnityEngine;
using UnityEngine.Networking;
public class HPKitSpawner : MonoBehaviour
{
    public Transform spawnPoint1;
    public Transform spawnPoint2;

    void Start()
    {
        if (NetworkServer.active)
        {
            Vector3 pos = Random.Range(0, 2) == 0 ? spawnPoint1.position : spawnPoint2.position;
            BUNetManager.Instance.CreateServerObject("Prefabs/Items/HPKit", pos, Quaternion.identity);
        }
    }
}

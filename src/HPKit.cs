/*
 * Health pickup that the server shows at one of two spawn points. While the kit is hidden and
 * BattleController reports a player ready, the server counts up to timeThreshold. It then shows
 * the kit at a random point and mirrors that on clients with CallRpcShow. When a Player touches it
 * on the server, the kit hides again and CallRpcAddOneMedicalBuff runs, but only if HP or MP is
 * not full. The collider's enabled flag marks visibility and is copied to the renderer every
 * frame.
 */
using UnityEngine;
using UnityEngine.Networking;

[RequireComponent(typeof(SphereCollider))]
public partial class HPKit : NetworkBehaviour
{
    public MeshRenderer _renderer;
    public ParticleSystem effect;
    public AudioClip sound;
    private SphereCollider sphereCollider;
    /// <summary>
    /// The first show waits timeThreshold. After that first show, it is replaced by
    /// nextShowDeltaTime, which is also 30 here.
    /// </summary>
    private float timeThreshold = 30.0f;
    private float nextShowDeltaTime = 30.0f;
    private float timer;
    private bool hasAdd;
    private bool isShowing;
    private Vector3 pos1;
    private Vector3 pos2;

    void Awake()
    {
        sphereCollider = GetComponent<SphereCollider>();
        sphereCollider.isTrigger = true;
    }

    void Start()
    {
        HPKitSpawner spawner = FindObjectOfType<HPKitSpawner>();
        pos1 = spawner.spawnPoint1.position;
        pos2 = spawner.spawnPoint2.position;
    }

    public override void OnStartServer()
    {
        transform.position = pos1;
        Show(false, transform.position);
    }

    public override void OnStartClient()
    {
        Show(false, transform.position);
    }

    void Update()
    {
        // The timer only moves on the server while the kit is hidden.
        if (isServer && !isShowing && BattleController.hasPlayerReadToFight)
        {
            timer += Time.deltaTime;
            if (timer >= timeThreshold)
            {
                Vector3 pos = Random.Range(0, 2) == 0 ? pos1 : pos2;
                Show(true, pos);
                CallRpcShow(true, pos);
                timer = 0;
                if(!hasAdd)
                {
                    timeThreshold = nextShowDeltaTime;
                    hasAdd = true;
                }
            }
        }

        _renderer.enabled = sphereCollider.enabled;
    }

    void OnTriggerEnter(Collider other)
    {
        if (isServer)
        {
            Player player = other.GetComponent<Player>();
            if (player)
            {
                if (!player.playerProperties.IsHPFull || !player.playerProperties.IsMPFull)
                {
                    Show(false, transform.position);
                    CallRpcShow(false, transform.position);
                    player.playerProperties.CallRpcAddOneMedicalBuff();
                }
            }
        }
    }

    [ClientRpc]
    void RpcShow(bool b, Vector3 pos)
    {
        Show(b, pos);
    }

    void Show(bool b, Vector3 pos)
    {
        sphereCollider.enabled = b;
        if (b)
        {
            transform.position = pos;
            effect.Play(true);
        }          
        else
        {
            // The pickup sound plays only on a change from shown to hidden, not on the first hide
            // at startup.
            if (sound && isShowing)
                SoundPlayer.PlayClipAtPoint(sound, transform.position);
        }
        isShowing = b;
    }
}

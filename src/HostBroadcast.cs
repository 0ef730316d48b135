/*
 * Advertises and discovers LAN hosts over UDP broadcast. A host calls StartBroadcast, which runs
 * the BroadcastThread coroutine on the main thread; about once a second it fills a Host record
 * from BUNetManager.Instance and sends it as slash-separated UTF-16 text. A client calls
 * StartListen, which starts a background thread that parses received packets with Host.Create and
 * adds, replaces or removes hostList entries by ip. Update, on the main thread, counts each
 * entry's time down, drops expired ones and hands a copy to the callback when the list length
 * changes; both threads lock hostList while touching it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Net;
using System.Threading;
using System;
using System.Text;
using UnityEngine;

public class HostBroadcast : MonoBehaviour
{
    static HostBroadcast instance;

    public static HostBroadcast Instance
    {
        get
        {
            if (!instance)
            {
                GameObject go = new GameObject("HostBroadcast");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<HostBroadcast>();
            }
            return instance;
        }
    }

    public List<Host> hostList = new List<Host>();
    /// <summary>
    /// Reused for every broadcast; each pass overwrites all its fields.
    /// </summary>
    Host host = new Host();
    public delegate void HostListUpdate(Host[] hostList);
    HostListUpdate OnHostListUpdate;

    private Thread threadListen;
    private Socket socketBroadcast;
    private Socket socketListen;

    private int port = 47777;
    /// <summary>
    /// Seconds between broadcasts; the listen loop sleeps 1 * 500 = 500 ms between receives.
    /// </summary>
    private int broadcastInterval = 1;
    /// <summary>
    /// Lifetime in seconds of an entry with no fresh packet; with one-second broadcasts a host
    /// drops out after about two seconds of silence.
    /// </summary>
    private float hostActiveTime = 2;

    bool isBroadcasting;
    bool canBroadcast;
    bool canListen;

    bool canBroadcastThreadRun;
    bool canListenThreadRun;

    private static bool isEditor;
    private static string localIP;
    private static string appVersion;
    private static string appBuild;

    /// <summary>
    /// Last length reported to the callback; Update compares against it.
    /// </summary>
    private int hostListLeng;

    public class Host
    {
        public float time;

        /// <summary>
        /// False makes listeners remove the host, e.g. when its room is full or broadcasting stops.
        /// </summary>
        public bool active;

        public string hostName;
        public string mapId;

        public string ip;
        public int playerCount;

        public string appVersion;
        public string appBuild;

        /// <summary>
        /// Fields are read by position after splitting on '/', so hostName and mapId must not
        /// contain '/'; fewer than seven parts throws.
        /// </summary>
        public static Host Create(string strAll)
        {
            string[] strs = strAll.Split('/');
            return new Host()
            {
                active = bool.Parse(strs[0]),
                hostName = strs[1],
                mapId = strs[2],
                ip = strs[3],
                playerCount = int.Parse(strs[4]),
                appVersion = strs[5],
                appBuild = strs[6]
            };
        }

        /// <summary>
        /// Inverse of Create; bool prints as True or False, which bool.Parse accepts.
        /// </summary>
        public string SplitJoin()
        {
            return active + "/" + hostName + "/" + mapId + "/" + ip + "/" + playerCount + "/" + appVersion + "/" + appBuild;
        }
    }

    /// <summary>
    /// Values are captured once on the main thread so the listen thread can read them without
    /// calling Unity APIs.
    /// </summary>
    void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
        Application.runInBackground = true;

        isEditor = Application.isEditor;

        localIP = BUNetManager.GetHostIP();
        appVersion = Fancy.AppInfoReader.GetAppVersion();
        appBuild = Fancy.AppInfoReader.GetAppBuildNumber();
    }

    void OnDestroy()
    {
        StopBroadcast();
        StopListen();
    }

    void Update()
    {
        if (canListen)
        lock (hostList)
        {
            for (int i = 0; i < hostList.Count; i++)
            {
                Host h = hostList[i];
                h.time -= Time.deltaTime;
                // The break removes at most one expired entry per frame, so iteration never
                // continues over a shifted list; others go on later frames.
                if (h.time <= 0)
                {
                    hostList.Remove(h);
                    break;
                }
            }
            // Only a count change fires the callback; a refreshed entry for the same ip does not.
            if (hostListLeng != Instance.hostList.Count)
            {
                hostListLeng = Instance.hostList.Count;
                RequestHostListCallback();
            }
        }
    }

    public void RequestHostListCallback()
    {
        // The callback gets a copy taken under the lock, so the listen thread can keep changing
        // the list.
        if (OnHostListUpdate != null)
        lock (hostList)
        {
            OnHostListUpdate(Instance.hostList.ToArray());
        }
    }

    public void StartBroadcast()
    {
        Debug.Log("HostListBroadcast >>>>>>>>>> StartBroadcast");

        canListen = false;

        canBroadcast = true;
        isBroadcasting = true;

        canBroadcastThreadRun = true;
        // Stopping by name cancels a running coroutine before its socket is closed and a new one
        // starts.
        StopCoroutine("BroadcastThread");
        if (socketBroadcast != null)
            socketBroadcast.Close();
        StartCoroutine("BroadcastThread");
    }

    public void StopBroadcast()
    {
        Debug.Log("HostListBroadcast >>>>>>>>>> StopBroadcast");
        canBroadcastThreadRun = false;

        canBroadcast = false;
        isBroadcasting = false;

        StopCoroutine("BroadcastThread");
        if (socketBroadcast != null)
        {
            socketBroadcast.Close();
            socketBroadcast = null;
        }
    }

    public void StartListen(HostListUpdate OnHostListUpdate)
    {
        Debug.Log("HostListBroadcast >>>>>>>>>> StartListen");

        // A repeat call while the thread runs keeps the first callback.
        if (canListenThreadRun)
            return;

        // A still-running broadcast coroutine then sends one inactive packet and stops sending.
        canBroadcast = false;

        this.OnHostListUpdate = OnHostListUpdate;

        hostListLeng = 0;
        hostList.Clear();

        canListen = true;

        canListenThreadRun = true;
        threadListen = new Thread(ListenThread);
        threadListen.IsBackground = true;
        threadListen.Start();
    }

    public void StopListen()
    {
        Debug.Log("HostListBroadcast >>>>>>>>>> StopListen");
        canListenThreadRun = false;

        canListen = false;

        if (threadListen != null)
        {
            threadListen.Abort();
        }

        if (socketListen != null)
        {
            socketListen.Close();
            socketListen = null;
        }
    }

    IEnumerator BroadcastThread()
    {
        socketBroadcast = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        // Sends to BROADCAST_ADDRESS when that environment variable is set, otherwise to
        // 255.255.255.255.
        IPEndPoint iep = new IPEndPoint(IPAddress.Parse(Environment.GetEnvironmentVariable("BROADCAST_ADDRESS") ?? IPAddress.Broadcast.ToString()), port);
        socketBroadcast.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
        while (canBroadcastThreadRun)
        {
            if (isBroadcasting)
            {
                int acticeConnCount = BUNetManager.Instance.ConnectionCountOnServer();
                if (canBroadcast)
                {
                    // e.g. limit 4 with 4 counted connections sends the host as inactive; at 3 it
                    // stays listed.
                    if (acticeConnCount >= BUNetManager.Instance.currRoomMaxPlayerCount)
                    {
                        host.active = false;
                    }
                    else
                    {
                        host.active = true;
                    }
                }
                else
                {
                    host.active = false;
                    isBroadcasting = false;
                }
                host.hostName = BUNetManager.Instance.hostName;
                host.mapId = BUNetManager.Instance.mapId;
                host.ip = localIP;
                host.playerCount = acticeConnCount;
                host.appVersion = appVersion;
                host.appBuild = appBuild;

                // UTF-16, two bytes per character; the listener decodes with the same encoding.
                byte[] buffer = Encoding.Unicode.GetBytes(host.SplitJoin());
                socketBroadcast.SendTo(buffer, iep);
                if (isEditor)
                {
                    Debug.Log("Broadcast: " + host.SplitJoin());
                }
            }
            yield return new WaitForSeconds(broadcastInterval);
        }
        socketBroadcast.Close();
    }

    void ListenThread()
    {
        socketListen = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        socketListen.ReceiveBufferSize = 256;
        IPEndPoint iep = new IPEndPoint(IPAddress.Any, port);
        socketListen.Bind(iep);
        EndPoint ep = iep;
        while (canListenThreadRun)
        {
            if (canListen)
            {
                try
                {
                    // Holds up to 512 UTF-16 characters of one packet.
                    byte[] buffer = new byte[1024];
                    int getLeng = socketListen.ReceiveFrom(buffer, ref ep);
                    if (isEditor)
                    {
                        Debug.Log("Receive: " + Encoding.Unicode.GetString(buffer, 0, getLeng));
                    }
                    lock (hostList)
                    for (int i = 0; i < getLeng; i++)
                    {
                        string hostStr = Encoding.Unicode.GetString(buffer, i, getLeng);
                        Host host = Host.Create(hostStr);

                        Host getH = GetHostFormListByIP(host.ip);

                        if (host.active)
                        {
                            host.time = hostActiveTime;
                            if (getH != null)
                            {
                                SetHostToList(host);
                            }
                            else
                            {
                                // This machine's own broadcasts never become new entries.
                                if (host.ip.Equals(localIP))
                                    continue;
                                hostList.Add(host);
                            }
                        }
                        else
                        {
                            // An inactive packet removes a known host at once instead of waiting
                            // for expiry.
                            if (getH != null)
                            {
                                hostList.Remove(getH);
                            }
                        }
                    }
                }
                catch { }
            }
            Thread.Sleep(broadcastInterval * 500);
        }
        socketListen.Close();
    }

    /// <summary>
    /// Linear search by ip; null when absent.
    /// </summary>
    Host GetHostFormListByIP(string ip)
    {
        int eCount = hostList.Count;
        for (int i = 0; i < eCount; i++)
        {
            if (hostList[i].ip.Equals(ip))
            {
                return hostList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Replaces every entry with that ip, so the new record's time takes over.
    /// </summary>
    void SetHostToList(Host host)
    {
        int eCount = hostList.Count;
        for (int i = 0; i < eCount; i++)
        {
            if (hostList[i].ip.Equals(host.ip))
            {
                hostList[i] = host;
            }
        }
    }
}

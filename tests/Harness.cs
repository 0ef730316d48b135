using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts each test as a fresh start of the player would: nothing loaded, an empty data folder.</summary>
public abstract class GameTest : IDisposable
{
    protected readonly string dataDir = Path.Combine(Path.GetTempPath(), "argame-test-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dataDir);
        Environment.SetEnvironmentVariable("LAN_ADDRESS", "127.0.0.1");
        Environment.SetEnvironmentVariable("BROADCAST_ADDRESS", "127.255.255.255");
        PlayerLoop.Reset();
        SoltaRen.NetRoom.instance = null;
    }

    protected static void LoadScene(string name)
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene(name);
        PlayerLoop.RunFrame();
        PlayerLoop.RunFrame();
    }

    protected static GameObject Find(string name)
    {
        return PlayerLoop.SceneObjects().First(o => o.activeInHierarchy && o.name == name);
    }

    /// <summary>The player taps the object (pointer down, up, click), then a frame runs.</summary>
    protected static void Tap(GameObject go)
    {
        PointerInput.Tap(go);
        PlayerLoop.RunFrame();
    }

    protected static void Tap(string name) { Tap(Find(name)); }

    public virtual void Dispose()
    {
        PlayerLoop.Reset();
        try { Directory.Delete(dataDir, true); } catch (IOException) { }
    }
}

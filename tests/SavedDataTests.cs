/*
 * Checks that the saved-data stores return what was written, that missing files read as null, and
 * how EventManager delivers, dedupes and drops listeners. JsonDb and TxtDb are exercised with
 * encryption off and then on, and XMLDb once without it.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;

public class SavedRecord
{
    public string name;
    public int score;
    public List<int> heroes;
}

public class SavedDataTests : GameTest
{
    [Fact]
    public void WhatIsSavedReadsBackTheSameWithAndWithoutCrypto()
    {
        Directory.CreateDirectory(dataDir);
        // The record mixes a comma, non-ASCII text and a list, so a round trip has to keep all
        // three intact.
        var record = new SavedRecord { name = "张飞, 翼德", score = 3, heroes = new List<int> { 1, 4 } };
        foreach (bool encrypt in new[] { false, true })
        {
            // Each pass writes its own files, since bool concatenates as "False" or "True", giving
            // rFalse.json and rTrue.json.
            string json = Path.Combine(dataDir, "r" + encrypt + ".json"), txt = Path.Combine(dataDir, "r" + encrypt + ".txt");
            JsonDb.Write(json, record, encrypt);
            SavedRecord back = JsonDb.Read<SavedRecord>(json, encrypt);
            Assert.Equal(new object[] { record.name, record.score, 4 }, new object[] { back.name, back.score, back.heroes[1] });
            // The field name shows up in the raw file only when encryption is off, so the
            // encrypted pass proves the stored bytes are not plain JSON.
            Assert.Equal(!encrypt, File.ReadAllText(json).Contains("score"));

            TxtDb.Write(txt, "第一行\n第二行", encrypt);
            Assert.Equal("第一行\n第二行", TxtDb.Read(txt, encrypt));
            // The same plain-text check applies to TxtDb, using the first line of the written
            // text.
            Assert.Equal(!encrypt, File.ReadAllText(txt).Contains("第一行"));
        }
        string xml = Path.Combine(dataDir, "r.xml");
        XMLDb.Write(xml, record);
        Assert.Equal(record.name, XMLDb.Read<SavedRecord>(xml).name);
    }

    [Fact]
    public void MissingFilesReadAsNothing()
    {
        string missing = Path.Combine(dataDir, "none");
        // All three readers are given a path that was never written and must return null rather
        // than throw.
        Assert.Null(JsonDb.Read<SavedRecord>(missing, true));
        Assert.Null(TxtDb.Read(missing, true));
        Assert.Null(XMLDb.Read<SavedRecord>(missing));
    }

    [Fact]
    public void EventsReachTheirListenersOnceNoArgumentOnesFirst()
    {
        var calls = new List<string>();
        Delegate0 plain = () => calls.Add("plain");
        Delegate1 withArgs = args => calls.Add("args:" + args[0] + args[1]);
        EventManager.AddEventListener("SavedDataTests", withArgs);
        EventManager.AddEventListener("SavedDataTests", plain);
        EventManager.AddEventListener("SavedDataTests", plain);
        EventManager.SendEvent("SavedDataTests", "a", 1);
        EventManager.RemoveEventListener("SavedDataTests", plain);
        EventManager.SendEvent("SavedDataTests", "b", 2);
        EventManager.ClearEventListener("SavedDataTests");
        EventManager.SendEvent("SavedDataTests", "c", 3);
        // Traced: "a" reaches the plain listener once even though it was added twice, and before
        // the argument listener added earlier; "b" reaches only the argument listener after the
        // removal; "c" reaches nobody after the clear.
        Assert.Equal(new[] { "plain", "args:a1", "args:b2" }, calls);
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

[Serializable]
public class KillfeedInfo
{
    public string killer;
    public string victim;
    public string weapon;
}

/// <summary>
/// The kill list travels to the server by Command and back out by ClientRpc, and each client keeps
/// its own copy.
/// </summary>
public class Killfeed : NetworkBehaviour {
    #region Varibles

    /// <summary>
    /// Instance of Killfeed
    /// </summary>
    public static Killfeed inst;

    /// <summary>
    /// Killfeed moving list
    /// </summary>
    public List<KillfeedInfo> killFeedInfo = new List<KillfeedInfo>();

    /// <summary>
    /// Killfeed GUI
    /// </summary>
    private Text guiKillfeed;

    /// <summary>
    /// Time till it's removed
    /// </summary>
    public float rmLineTime;

    /// <summary>
    /// The message we are sending and storing
    /// </summary>
    [SyncVar]
    public string killFeed;
    #endregion

    #region Unity Functions
    private void Start()
    {
        guiKillfeed = GameObject.Find("Kill Feed").GetComponent<Text>();
        // inst holds whichever Killfeed ran Start last.
        inst = this;

    }

    // I know this sucks for GUI, because GUI is awful, but I just did it
    private void OnGUI()
    {
        // The Kill Feed Text is emptied on every GUI pass, and the entries are drawn with
        // GUILayout instead.
        guiKillfeed.text = string.Empty;
        GUILayout.BeginArea(new Rect(Screen.width - 250, 0, 400, 200));

        foreach (KillfeedInfo kf in killFeedInfo){
            GUILayout.BeginHorizontal();
            // Only the victim and killer are shown; the weapon stays in the entry.
            GUILayout.Label(kf.victim + " was dissolved by " + kf.killer);
            GUILayout.EndHorizontal();
        }

        GUILayout.EndArea();
    }
    #endregion

    #region Network

    //Sends the message that we are using to all the chients
    [Command]
    public void CmdServer_SendKillFeed(string killer, string weapon, string victim)
    {
        // Parameter order is killer, weapon, victim all the way through.
        RpcClient_SendKillFeed(killer, weapon, victim);
    }

    // Adds the received message to the local kill feed
    [ClientRpc]
    public void RpcClient_SendKillFeed(string killer, string weapon, string victim)
    {
        ConvertParamsToClass(killer, weapon, victim);
    }

    //Stores the message parameters as an entry in the kill feed list
    void ConvertParamsToClass(string killer, string weapon, string victim)
    {
        KillfeedInfo k = new KillfeedInfo();
        k.killer = killer;
        k.weapon = weapon;
        k.victim = victim;

        // Entries are appended in arrival order, so the oldest is at index 0, and each leaves
        // after rmLineTime.
        killFeedInfo.Add(k);
        Invoke("RemoveLine", rmLineTime);
    }

    #region Unity
    //This removes the message, so that only a few are displayed 
    void RemoveLine()
    {
        // ElementAtOrDefault returns null on an empty list, so removing from an empty feed does
        // nothing.
        if (killFeedInfo.ElementAtOrDefault(0) != null){
            killFeedInfo.RemoveAt(0);
        }
    }
    #endregion
    #endregion
}

/*
 * A network manager with fields for both team prefabs; adding a player on the server defers
 * entirely to the base NetworkManager behaviour.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SpawnPlayer : NetworkManager {
    public GameObject pathogenPrefab;
    public GameObject immunityPrefab;

    public override void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
    {
        base.OnServerAddPlayer(conn, playerControllerId);
    }
}

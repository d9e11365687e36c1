/*
 * Extends the network manager so each joining player picks a prefab and a name before being
 * spawned. When the server would add a player, it sends the client a PlayerPrefab message with the
 * controller id. The client answers with the prefab index chosen through SpawnClicked and the
 * username from the field that matches gameMode. The server checks the index, makes that prefab
 * the player prefab and names it, and only then runs the base spawn. Update keeps matchmaking
 * started, frees the cursor outside a match and shows the main menu when nothing else is shown.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class NetManagerCustom : NetworkManager
{
    // References for username to send across the network
    [SerializeField]
    private InputField joinUsername;
    [SerializeField]
    private InputField createUsername;

    // references for menus
    [SerializeField]
    private Canvas spawnMenu;
    [SerializeField]
    private Canvas mainMenu;
    [SerializeField]
    private Canvas playMenu;
    [SerializeField]
    private Canvas gameMenu;
    [SerializeField]
    private Canvas playerHUD;

    // References for class info
    [SerializeField]
    private Image classIcon;
    [SerializeField]
    private Text classInfo;

    // Video reference
    [SerializeField]
    private Video video;

    // Game Manager reference
    [SerializeField]
    private GameObject gameManager;
    private Transform gM;

    // Logic callers
    public short playerPrefabIndex;
    public bool spawnClicked;
    public int joinedGame;
    public int videoIndex;
    public bool videoPlayed;

    // USed to get username
    public string gameMode;

    // Use this for initialization
    void Start()
    {
        joinedGame = 0;
    }

    // Update is called once per frame
    void Update()
    {
        //starts the match finder
        StartMatchMaker();

        if (matchInfo == null)
        {
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }

        //Force the manager to the main menu if it gets stuck somewhere
        if (mainMenu.enabled)
        {
            // Keeps MenuManager's curMenu in step while the main menu canvas is showing, so its
            // next switch hides the right canvas.
            this.GetComponent<MenuManager>().curMenu = mainMenu;
        }

        // sets the gamebamanager to the active ui if it isn't already
        if (gameManager == null)
        {
            // FindObjectsOfTypeAll also returns inactive objects, so an inactive game manager can
            // still be found; if there is none, indexing 0 throws.
            gameManager = Resources.FindObjectsOfTypeAll<GameManager>()[0].gameObject;
        }

        // safety feature
        if (matchInfo == null && !video.movie.isPlaying && !this.GetComponent<MenuManager>().inMenu)
        {
            playerHUD.enabled = false;
            gameMenu.enabled = false;
            mainMenu.enabled = true;
        }

        // This runs every frame, so the game manager is reactivated even if something else
        // disables it.
        gameManager.SetActive(true);
    }

    public override void OnStartServer()
    {
        // The server listens for the client's reply; the client handler for the same id is
        // registered in OnClientConnect.
        NetworkServer.RegisterHandler(MsgTypes.PlayerPrefab, OnResponsePrefab);
        base.OnStartServer();
    }

    public override void OnClientConnect(NetworkConnection conn)
    {
        client.RegisterHandler(MsgTypes.PlayerPrefab, OnRequestPrefab);
        base.OnClientConnect(conn);
    }

    /// <summary>
    /// On the client, this copies the server's controller id and adds the locally chosen prefab
    /// index; a gameMode other than Join or Create sends no username.
    /// </summary>
    void OnRequestPrefab(NetworkMessage netMsg)
    {
        MsgTypes.PlayerPrefabMsg returnMessage = new MsgTypes.PlayerPrefabMsg();
        returnMessage.controllerID = netMsg.ReadMessage<MsgTypes.PlayerPrefabMsg>().controllerID;

        returnMessage.prefabIndex = playerPrefabIndex;

        if (gameMode == "Join")
        {
            returnMessage.username = joinUsername.text;
        }
        if (gameMode == "Create")
        {
            returnMessage.username = createUsername.text;
        }

        client.Send(MsgTypes.PlayerPrefab, returnMessage);
    }

    void OnResponsePrefab(NetworkMessage netMsg)
    {
        MsgTypes.PlayerPrefabMsg message = netMsg.ReadMessage<MsgTypes.PlayerPrefabMsg>();
        // An index outside spawnPrefabs, such as 6 with six prefabs, ends the exchange and no
        // player is spawned for that connection.
        if (message.prefabIndex < 0 || message.prefabIndex >= spawnPrefabs.Count)
        {
            return;
        }
        // playerPrefab is shared manager state, set just before the base call so that call spawns
        // this client's choice.
        playerPrefab = spawnPrefabs[message.prefabIndex];

        // An empty name becomes A Cell; the name is set on the prefab itself, so the instance the
        // base call creates starts with it.
        if (message.username == string.Empty)
        {
            // Default name for name field
            playerPrefab.GetComponent<PlayerMotor>().Networkusername = "A Cell";
        }
        else
        {
            // Sets the usernaem call to the username from the text field
            playerPrefab.GetComponent<PlayerMotor>().Networkusername = message.username;
        }

        // Call to continue onto spawning the player
        base.OnServerAddPlayer(netMsg.conn, message.controllerID);
    }

    public override void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
    {
        // Instead of spawning, the server asks the client for its choice; the spawn itself happens
        // later in OnResponsePrefab.
        MsgTypes.PlayerPrefabMsg playerPrefabMsg = new MsgTypes.PlayerPrefabMsg();
        playerPrefabMsg.controllerID = playerControllerId;

        NetworkServer.SendToClient(conn.connectionId, MsgTypes.PlayerPrefab, playerPrefabMsg);
    }

    /// <summary>
    /// This only records the choice; it is sent when the server next asks this client through
    /// OnRequestPrefab.
    /// </summary>
    public void SpawnClicked(int prefabIndex)
    {
        playerPrefabIndex = (short)prefabIndex;
        spawnClicked = true;
    }

    // Updates readout based on script called by the UI button
    public void UpdateInfo(int classType)
    {
        // Values outside 0 to 5 leave the current text as it is.
        switch (classType)
        {
            case 0:
                classInfo.text = "Ready for battle, the B Cell is ready for any pathogen attack, shooting its trusty antibodies at nearby enemies. In real life, the B Cell releases antibodies, which latch onto pathogens and disable or even kill them.";
                break;
            case 1:
                classInfo.text = "Less fierce than the B Cell, the T Cell also shoots antibodies at pathogens but can also heal its fellow teammates in the battlefield. In real life, the T Cell activates and continuously stimulates B Cells to keep creating antibodies, but can also create them itself.";
                break;
            case 2:
                classInfo.text = "Strong and sturdy with a yearning to fight, the Macrophage engages its enemies head on with melee combat against pathogens. In real life, the Macrophage is the first line of defense in the immune system, engulfing pathogens and breaking them down.";
                break;
            case 3:
                classInfo.text = "Quick and vicious, the Bacteria shoots its mini bacterium at immunes to attack them. In real life, the Bacteria multiplies rapidly and poses a threat to the body's cells by using up bodily resources and by direct attack to them.";
                break;
            case 4:
                classInfo.text = "Sneaky but coldhearted, the Virus can stun immunes on the battle field and attack using melee combat. In real life, the Virus is a lifeless set of DNA instructions that can hijack healthy cells and make them into a virus producing factory.";
                break;
            case 5:
                classInfo.text = "Slithery and dependent, the Parasite... In real life, the Parasite ...";
                break;
        }
    }
}

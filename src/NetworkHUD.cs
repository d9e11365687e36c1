/*
 * Drives the menu side of online play through a UNet NetworkManager and its matchmaker: creating a
 * named match, listing and joining open matches, picking a character, disconnecting, and starting
 * the single player scene. Create and join both run the PickPrefab coroutine, which waits on the
 * spawnClicked flag that SpawnClicked sets, then sends the matchmaker request and switches
 * canvases. JoinGame stores the chosen match position in index for that coroutine. Listing needs
 * manager.matches set, which JoinOrCreateGame waits for, before RefreshJoinList or JoinGame read
 * it.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class NetworkHUD : NetworkBehaviour
{   
    [SerializeField] private NetworkManager manager;
    [SerializeField] private GameObject gameManager;
    [SerializeField] private Dropdown joinList;
    [SerializeField] private InputField matchName;
    [SerializeField] private Canvas spawnMenu;
    [SerializeField] private Canvas mainMenu;
    [SerializeField] private Canvas playMenu;
    [SerializeField] private Canvas createMenu;
    [SerializeField] private Canvas joinMenu;
    [SerializeField] private Canvas gameMenu;
    [SerializeField] private Canvas playerHUD;
    [SerializeField] private Image classIcon;
    [SerializeField] private Text classInfo;

    /// <summary>
    /// Set true by SpawnClicked and polled each frame by PickPrefab, which resets it once it moves
    /// on.
    /// </summary>
    private bool spawnClicked;
    /// <summary>
    /// Position in manager.matches of the match JoinGame picked; PickPrefab reads it only on the
    /// Join path.
    /// </summary>
    private int index;

    void Start()
    {
        manager.SetMatchHost("mm.unet.unity3d.com", 443, true); // for some reason needed to reach master marker
        manager.StartMatchMaker();
    }

    public void CreateGame()
    {
        if (manager.matchInfo == null) // not starting or joining a match
        {
            // An empty name stops here with an alert, before any canvas is switched, so the create
            // menu stays open for another try.
            if (matchName.text == string.Empty)
            {
                Dialog dialog = new Dialog();
                dialog.Alert("Match Error", "Provide a name for the match to be created.");
                Debug.LogWarning("Error: provide a name for the match to be created.");
                return;
            }

            createMenu.enabled = false;
            spawnMenu.enabled = true;

            StartCoroutine(PickPrefab("Create"));
        }
    }

    /// <summary>
    /// Suspends one frame at a time until a character is picked; callers pass "Create" or "Join",
    /// and any mode other than "Join" takes the create path and starts a host.
    /// </summary>
    private IEnumerator PickPrefab(string mode)
    {
        while (!spawnClicked) // wait until clicked on character prefab
        {
            yield return null;
        }
        spawnClicked = false; // the next create or join waits for its own pick

        // Tells OnRequestPrefab which username field to send.
        manager.GetComponent<NetManagerCustom>().gameMode = mode;

        if (mode == "Create")
            manager.StartMatchMaker();

        if (mode == "Join") // join the match chosen in JoinGame; OnMatchJoined starts the client
            manager.matchMaker.JoinMatch(manager.matches[index].networkId, string.Empty, string.Empty, string.Empty, 0, 0,
                manager.OnMatchJoined);
        else // match size 3 and advertised; password, addresses, elo and domain are left empty or zero
            manager.matchMaker.CreateMatch(matchName.text, 3, true, string.Empty, string.Empty, string.Empty, 0, 0, 
                manager.OnMatchCreate);

        // The canvases switch as soon as the request is sent; the matchmaker callback runs later
        // and is not awaited.
        spawnMenu.enabled = false;
        gameMenu.enabled = true;
        
        if (mode != "Join")
            NetworkManager.singleton.StartHost(); // start local host
    }

    /// <summary>
    /// Called with the chosen character's position, narrowed to short for NetManagerCustom; setting
    /// the flag lets the waiting PickPrefab continue on its next frame.
    /// </summary>
    public void SpawnClicked(int prefabIndex)
    {
        manager.GetComponent<NetManagerCustom>().playerPrefabIndex = (short) prefabIndex;
        spawnClicked = true;
    }

    /// <summary>
    /// Indices 0 to 5 give the immune classes first and the pathogen classes after; any other value
    /// leaves the current text unchanged.
    /// </summary>
    public void UpdateInfo(int classType)
    {
        switch (classType)
        {
            case 0:
                classInfo.text = "Ready for battle, the B Cell is ready for any pathogen attack, shooting its " +
                        "trusty antibodies at nearby enemies. In real life, the B Cell releases antibodies, which latch " +
                        "onto pathogens and disable or even kill them.";
                break;
            case 1:
                classInfo.text = "Less fierce than the B Cell, the T Cell also shoots antibodies at pathogens but can move " +
                        "considerably quicker. In real life, the T Cell activates and continuously stimulates B Cells " +
                        "to keep creating antibodies, but can also create them itself.";
                break;
            case 2:
                classInfo.text = "Strong and sturdy with a yearning to fight, the Macrophage engages its enemies head on " +
                        "with melee combat against pathogens. In real life, the Macrophage is the first line of defense " +
                        "in the immune system, engulfing pathogens and breaking them down.";
                break;
            case 3:
                classInfo.text = "Quick and vicious, the Bacteria shoots its mini bacterium at immunes to attack them. In real " +
                        "life, the Bacteria multiplies rapidly and poses a threat to the body's cells by using up " +
                        "bodily resources and by direct attack to them.";
                break;
            case 4:
                classInfo.text = "Sneaky but coldhearted, the Virus can dash through the action and attack using melee combat. " +
                        "In real life, the Virus is a lifeless set of DNA instructions that can hijack healthy cells " +
                        "and make them into a virus producing factory.";
                break;
            case 5:
                classInfo.text = "Slithery and dependent, the Parasite slowly but effectively makes its way to its destination " +
                        "with any means necessary. In real life, the Parasite sneakily makes its way through the body " +
                        "and lives off its resources.";
                break;
        }
    }

    /// <summary>
    /// Makes sure a matchmaker exists, waits until it reports support, then asks for matches and
    /// waits for a result.
    /// </summary>
    public IEnumerator JoinOrCreateGame()
    {
        if (manager.matchMaker == null) // matchmaker not defined, create it!
            manager.StartMatchMaker();

        while (manager.matchMaker.isSupported == false) // wait until supported!
            yield return null;

        // Requests the first page of up to 10 results, with no name filter and private matches
        // filtered out.
        manager.matchMaker.ListMatches(0, 10, "", true, 0, 0, manager.OnMatchList); // list open matches

        // If manager.matches is already set from an earlier listing, this loop ends at once
        // without waiting for the new result.
        while (manager.matches == null) // wait until open matches are found and stored
            yield return null;
    }

    /// <summary>
    /// If no match name equals the dropdown caption, nothing happens and the join menu stays open.
    /// </summary>
    public void JoinGame()
    {
        // Matches are found by name only, so if several matches share the chosen name, the first
        // of them is joined.
        for (int i = 0; i < manager.matches.Count; i++)
        {
            if (manager.matches[i].name == joinList.captionText.text) // if option chosen is equal to some open match
            {
                Debug.Log("Joining match...");
                index = i;

                joinMenu.enabled = false;
                spawnMenu.enabled = true;

                StartCoroutine(PickPrefab("Join"));                
                break;
            }
        }
    }

    /// <summary>
    /// Tears down the session, then on both paths destroys every object still tagged Immunity or
    /// Pathogen and returns to the main menu with a free cursor.
    /// </summary>
    public void Disconnect()
    {
        if (Network.isClient) // basic client, just disconnect and stop host
        {
            // A client closes its first connection, then the manager is stopped and its matchmaker
            // restarted so later create or join calls have one to use.
            Network.CloseConnection(Network.connections[0], true);
            NetworkManager.singleton.StopHost();
            NetworkManager.singleton.StopMatchMaker();
            NetworkManager.singleton.StartMatchMaker();
        } 
        else // is a host or server, destroy everything
        {
            // The host collects tagged objects and drops those with a PrioritiesAI, leaving only
            // player objects to be told to disconnect.
            GameObject[] immuneChildren = GameObject.FindGameObjectsWithTag("Immunity");       
            GameObject[] pathogChildren = GameObject.FindGameObjectsWithTag("Pathogen");

            // i-- rechecks the index after a removal, as the element after it moved into the slot.
            for (int i = 0; i < immuneChildren.Length; i++) // removes (non-player) AI children from list
            {
                if (immuneChildren[i].GetComponent<PrioritiesAI>() != null)
                {
                    List<GameObject> n = new List<GameObject>(immuneChildren);
                    n.Remove(immuneChildren[i]);
                    immuneChildren = n.ToArray();
                    i--;
                }
            }
            for (int i = 0; i < pathogChildren.Length; i++)
            {
                if (pathogChildren[i].GetComponent<PrioritiesAI>() != null)
                {
                    List<GameObject> n = new List<GameObject>(pathogChildren);
                    n.Remove(pathogChildren[i]);
                    pathogChildren = n.ToArray();
                    i--;
                }
            }

            // Each object left here is expected to carry a PlayerMotor; one without it would throw
            // a NullReferenceException.
            foreach (GameObject immune in immuneChildren) // disconnect non-AI children
            {     
                immune.GetComponent<PlayerMotor>().NetworkshouldDisconnect = true; 
            }
            foreach (GameObject pathog in pathogChildren)
            {               
                pathog.GetComponent<PlayerMotor>().NetworkshouldDisconnect = true;            
            }        

            NetworkManager.singleton.StopHost();
            NetworkManager.singleton.StopMatchMaker();
            NetworkManager.singleton.StartMatchMaker();
            NetworkServer.Shutdown();
        }

        // Queried again after shutdown, so AI objects and whatever the client path left are
        // removed too.
        GameObject[] immuneChildren2 = GameObject.FindGameObjectsWithTag("Immunity");       
        GameObject[] pathogChildren2 = GameObject.FindGameObjectsWithTag("Pathogen");

        foreach (GameObject immune in immuneChildren2) // destroy all children left out there
        {     
            Destroy(immune);
        }
        foreach (GameObject pathog in pathogChildren2)
        {               
            Destroy(pathog);
        }

        // Clearing matchInfo lets CreateGame pass its guard again.
        manager.matchInfo = null;
        gameMenu.enabled = false;
        playerHUD.enabled = false;
        mainMenu.enabled = true;
        GameObject.Find("NetworkManager").GetComponent<MenuManager>().curMenu = mainMenu;
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;        
    } 

    private void OnMatchDestroyed()
    {
        Debug.Log("Match Destroyed.");
    }  

    /// <summary>
    /// Waits one second, then rebuilds the dropdown from manager.matches, which must already be
    /// set; with no matches the dropdown stays empty.
    /// </summary>
    public IEnumerator RefreshJoinList()
    {
        List<string> matches = new List<string>();
        Debug.Log("Loading matches...");

        yield return new WaitForSeconds(1.0f);

        joinList.ClearOptions(); // begin it fresh

        if (manager.matches.Count == 0) // none found
        {
            Debug.Log("No matches open :(");
            yield break;
        }           

        // Names are added in list order, so option positions line up with manager.matches;
        // duplicate names appear as separate options.
        for (int i = 0; i < manager.matches.Count; i++)
        {
            matches.Add(manager.matches[i].name);
        }
        joinList.AddOptions(matches); // make matches show up in dropdown
    }

    /// <summary>
    /// Has no Command attribute, so it just runs the coroutine locally on this object.
    /// </summary>
    public void CmdStartSinglePlayer()
    {
        StartCoroutine(StartSinglePlayer());
    }

    /// <summary>
    /// Waits for the duration Fader.BeginFade returns, so the Office scene loads only after the
    /// fade has run.
    /// </summary>
    public IEnumerator StartSinglePlayer()
    {
        float fadeTime = GameObject.Find("NetworkManager").GetComponent<Fader>().BeginFade(1);

        yield return new WaitForSeconds(fadeTime);

        SceneManager.LoadScene("Office");
    }
}

using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;
using static HostDriver;

public class OnlineTests
{
    /// <summary>
    /// This opens the create-match menu on a freshly played Heart scene.
    /// </summary>
    static readonly string[] ToCreateMenu = SkipIntro.Concat(new[] { "click NetworkManager GoToPlay", "click NetworkManager GoToCreate" }).ToArray();
    /// <summary>
    /// The wait gives the refreshed match list time to come back before anything reads it.
    /// </summary>
    static readonly string[] ListMatches = { "click NetworkManager GoToJoin", "click NetworkManager JoinOrCreateGame", "click NetworkManager RefreshJoinList", "wait 1.1" };

    /// <summary>Ann hosts "Arena" as a class; the rest of the lines follow.</summary>
    static string Host(int prefabIndex, params string[] more)
    {
        // Playing the scene again starts each host from a fresh Heart scene.
        Play("Heart", ToCreateMenu);
        return Run(new[] { "set Match Name Arena", "set Create Username Ann", "click NetworkManager CreateGame",
            "click NetworkManager NetworkHUD.SpawnClicked " + prefabIndex, "wait 0.1" }.Concat(more).ToArray());
    }

    static string Join(string name, int prefabIndex)
    {
        return Run(ListMatches.Concat(new[] { "set Join List 0", "set Join Username " + name,
            "click NetworkManager NetworkHUD.SpawnClicked " + prefabIndex, "click NetworkManager JoinGame", "wait 0.1" }).ToArray());
    }

    /// <summary>Ann (B Cell) hosts, Bob (Bacteria) joins, and the round starts.</summary>
    static void Round()
    {
        Host(0);
        Join("Bob", 3);
        // Two players start a 30 s countdown, so 31 s takes the round past the start.
        Run("wait 31");
    }

    static PrioritiesAI[] Bots(string tag)
    {
        // Some tagged cells have no PrioritiesAI, for example player cells, so the nulls are
        // dropped.
        return GameObject.FindGameObjectsWithTag(tag).Select(go => go.GetComponent<PrioritiesAI>()).Where(ai => ai != null).ToArray();
    }

    static void StopBots()
    {
        // Disabling the bots means only the test moves, shoots or hurts anything.
        foreach (PrioritiesAI ai in Bots("Immunity").Concat(Bots("Pathogen"))) ai.enabled = false;
    }

    static void AssertAtSpawn(string spawnTag, GameObject cell)
    {
        // A cell counts as respawned if it is within 0.5 units of any spawnpoint with that tag.
        Assert.Contains(GameObject.FindGameObjectsWithTag(spawnTag), p => Vector3.Distance(p.transform.position, cell.transform.position) < 0.5f);
    }

    static void PlaceInFront(GameObject target, Transform viewer, float distance)
    {
        target.transform.position = viewer.position + viewer.forward * distance;
    }

    [Fact]
    public void HostingAMatchSpawnsThePickedClassNamedAsTyped()
    {
        // Creating a match with no name has to raise the alert and create nothing.
        string shown = Play("Heart", ToCreateMenu.Concat(new[] { "click NetworkManager CreateGame", "show" }).ToArray());
        Assert.Contains("text Title: Match Error", shown);
        Assert.Contains("text Message: Provide a name for the match to be created.", shown);
        Assert.DoesNotContain("canvas Alert Box", Run("click Alert Box CloseAlert", "show"));

        // UpdateInfo picks which class description the spawn menu shows.
        shown = Run("set Match Name Arena", "set Create Username Ann", "click NetworkManager CreateGame", "click NetworkManager NetworkHUD.UpdateInfo 1", "show");
        Assert.Contains("canvas Spawn Menu", shown);
        Assert.Contains("can move considerably quicker", shown);
        Assert.Contains("can also heal its fellow teammates", Run("click NetworkManager NetManagerCustom.UpdateInfo 1", "click NetworkManager UpdateInfo 9", "show"));

        shown = Run("click NetworkManager NetworkHUD.SpawnClicked 2", "wait 0.1", "show");
        NetManagerCustom manager = Find<NetManagerCustom>("NetworkManager");
        Assert.Equal(2, manager.playerPrefabIndex);
        Assert.NotNull(manager.matchInfo);
        Assert.True(NetworkServer.active);
        PlayerMotor ann = Find<PlayerMotor>("Macrophage(Clone)");
        Assert.Equal("Ann", ann.username);
        Assert.True(ann.isLocalPlayer && ann.enabled);
        // The scene camera is removed once the local player's camera takes over.
        Assert.Null(GameObject.Find("Main Camera"));
        Assert.Contains("canvas PlayerHUD", shown);
        Assert.Contains("text Timer: Not enough players, please wait...", shown);
    }

    [Theory]
    [InlineData(6)]
    [InlineData(-1)]
    public void AnOutOfRangeClassSpawnsNothingAndAnEmptyNameIsACell(int prefabIndex)
    {
        // Indices 6 and -1 are out of range. The server still starts, but no cell spawns for
        // either team.
        Host(prefabIndex);
        Assert.True(NetworkServer.active);
        Assert.Empty(GameObject.FindGameObjectsWithTag("Immunity").Concat(GameObject.FindGameObjectsWithTag("Pathogen")));

        // An empty username falls back to "A Cell".
        Join("", 4);
        Assert.Equal("A Cell", Find<PlayerMotor>("Virus(Clone)").username);
    }

    [Fact]
    public void JoiningAnOpenMatchSpawnsASecondPlayerOnItsOwnConnection()
    {
        Play("Heart", SkipIntro);
        Assert.Contains("No matches open", Run(new[] { "click NetworkManager GoToPlay" }.Concat(ListMatches).ToArray()));
        Run(new[] { "click NetworkManager GoToCreate", "set Match Name Arena", "click NetworkManager CreateGame",
            "click NetworkManager NetworkHUD.SpawnClicked 0", "wait 0.1" });

        Assert.Contains("text Join List Label: Arena", Run(ListMatches.Concat(new[] { "show" }).ToArray()));
        Join("Bob", 3);
        PlayerMotor bob = Find<PlayerMotor>("Bacteria(Clone)");
        Assert.Equal("Bob", bob.username);
        Assert.False(bob.isLocalPlayer);
        // On the host, the remote player's motor, controller and camera stay disabled.
        Assert.False(bob.enabled || bob.GetComponent<PlayerController>().enabled || bob.cam.enabled);
        Assert.Equal(2, Network.connections.Length);

        Run(ListMatches);
        NetManagerCustom manager = Find<NetManagerCustom>("NetworkManager");
        Assert.Single(manager.matches);
        Assert.Equal(2, manager.matches[0].currentSize);
    }

    [Fact]
    public void RoundCountsDownWithTwoPlayersThenFillsEachTeamToFourAndRunsTheClock()
    {
        // The host spawns as class 0 and the joiner as class 3, which these asserts find as B Cell
        // and Bacteria.
        Host(0);
        Join("Bob", 3);
        // One second after the second player joins, the 30 s countdown reads 29.
        Assert.Contains("text Timer: Game starting in 00:29", Run("wait 1", "show"));

        Run("wait 30");
        Assert.True(Find<GameManager>("GameManager").gameStarted);
        Assert.Equal(4, GameObject.FindGameObjectsWithTag("Immunity").Length);
        Assert.Equal(4, GameObject.FindGameObjectsWithTag("Pathogen").Length);
        // The teams start on opposite sides: immune cells at x = 30, pathogens at x = -30.
        Assert.Equal(30f, GameObject.Find("B Cell(Clone)").transform.position.x);
        Assert.Equal(-30f, GameObject.Find("Bacteria(Clone)").transform.position.x);
        // After the countdown, the round clock reads under five minutes.
        Assert.Contains("text Timer: 4:5", Run("wait 2", "show"));
    }

    [Fact]
    public void CardiacArrestNeedsAllThreeObjectivesLowAndEndsWhenHealedOrTheRoundIsLost()
    {
        Round();
        StopBots();
        GameManager game = Find<GameManager>("GameManager");
        ObjectiveBehavior atrium = Find<ObjectiveBehavior>("Right Atrium"), ventricle = Find<ObjectiveBehavior>("Left Ventricle"), right = Find<ObjectiveBehavior>("Right Ventricle");
        // Cardiac arrest needs all three objectives at 50 or below. With the ventricle at 51 it
        // stays off.
        atrium.health = right.health = 25f;
        ventricle.health = 51f;
        Assert.DoesNotContain("CARDIAC", Run("wait 0.1", "show"));

        ventricle.health = 50f;
        // The arrest window starts at 15 s, so 14 shows after 0.1 s.
        Assert.Contains("text Timer: CARDIAC ARREST! TIME LEFT: 14", Run("wait 0.1", "show"));
        // Raising any one objective above 50 ends the arrest and brings back the round clock.
        ventricle.health = 200f;
        Assert.Contains("text Timer: 4:", Run("wait 0.1", "show"));

        ventricle.health = 10f;
        Run("wait 0.1");
        // Healing two objectives also clears the game's cardiacArrest flag, not only the text.
        atrium.health = right.health = 100f;
        Assert.False(Run("wait 0.1", "show").Contains("CARDIAC") || game.cardiacArrest);

        atrium.health = right.health = 0f;
        // Letting the 15 s window run out with every objective at zero gives the round to the
        // pathogens.
        Assert.Contains("text Timer: PATHOGENS WIN!", Run("wait 15.1", "show"));
    }

    [Fact]
    public void ImmunesWinWhenTheClockRunsOut()
    {
        Round();
        StopBots();
        Find<GameManager>("GameManager").timer = 1.5f;
        Assert.Contains("text Timer: IMMUNES WIN!", Run("wait 0.6", "show"));

        // After the immunes win, dropping every objective to zero must not change the result or
        // the pathogen count.
        int cells = GameObject.FindGameObjectsWithTag("Pathogen").Length;
        Find<ObjectiveBehavior>("Right Atrium").health = Find<ObjectiveBehavior>("Left Ventricle").health = Find<ObjectiveBehavior>("Right Ventricle").health = 0f;
        Assert.Contains("text Timer: IMMUNES WIN!", Run("wait 0.2", "show"));
        Assert.Equal(cells, GameObject.FindGameObjectsWithTag("Pathogen").Length);
    }

    [Fact]
    public void ControlsMoveTurnPitchAndThrustThePlayerAndEscapeTogglesTheGameMenu()
    {
        Host(0);
        GameObject ann = GameObject.Find("B Cell(Clone)");
        PlayerMotor motor = ann.GetComponent<PlayerMotor>();
        Assert.True(Cursor.visible);
        // Escape toggles the game menu. Closing it hides the cursor and locks it.
        Run("press Escape", "wait 0.05");
        Assert.False(Find<Canvas>("Game Menu").enabled || Cursor.visible);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);

        Vector3 start = ann.transform.position;
        Run("axis Vertical 1", "wait 0.5", "axis Vertical 0");
        // Full forward input for 0.5 s moves 2.5 units along -x, which is 5 units/s from the spawn
        // heading.
        Assert.Equal(start.x - 2.5f, ann.transform.position.x, 0);

        Run("axis Mouse X 1", "wait 0.2", "axis Mouse X 0", "wait 0.05");
        // Mouse X at 1 for 0.2 s turns the player to a yaw of 300.
        Assert.Equal(300f, ann.transform.eulerAngles.y, 0);

        Run("axis Mouse Y -1", "wait 1");
        // Pitch is clamped near straight down (85–90) and straight up (270–275) however long the
        // input is held.
        Assert.InRange(motor.cam.transform.localEulerAngles.x, 85f, 90f);
        Run("axis Mouse Y 1", "wait 2", "axis Mouse Y 0");
        Assert.InRange(motor.cam.transform.localEulerAngles.x, 270f, 275f);

        float y = ann.transform.position.y;
        // Jump thrusts the player upward.
        Run("press Jump", "wait 0.5");
        Assert.True(ann.transform.position.y > y);
        Assert.True(Run("press Escape", "wait 0.05", "show").Contains("canvas Game Menu") && Cursor.visible);
    }

    [Fact]
    public void ShotsAndMeleeHurtEnemiesAndAKilledPlayerRespawnsWithAKillFeedLine()
    {
        Round();
        StopBots();
        Transform view = Find<PlayerMotor>("B Cell(Clone)").cam.transform;
        PlayerMotor bob = Find<PlayerMotor>("Bacteria(Clone)");
        PrioritiesAI bot = Bots("Pathogen")[0];
        // One shot takes 10 from a bot and makes it start looking.
        PlaceInFront(bot.gameObject, view, 4f);
        Run("press Fire1", "wait 0.05");
        Assert.Equal(90f, bot.health);
        Assert.True(bot.looking);
        // The bot is hidden so it cannot block the next shot.
        bot.gameObject.SetActive(false);

        PlaceInFront(bob.gameObject, view, 5f);
        string shown = Run("press Fire1", "show");
        Assert.Equal(90f, bob.health);
        // A hit flashes the player red. The next check shows the default colour is back within 0.3
        // s.
        Assert.Equal(Color.red, bob.GetComponent<Renderer>().material.color);
        Assert.Contains("text Health Info: Bob (Pathogen) with 90 health", shown);
        Assert.True(Find<AudioSource>("B Cell(Clone)").isPlaying);
        Assert.NotNull(GameObject.Find("Antibody(Clone)"));
        Run("wait 0.3");
        Assert.Equal(bob.defaultMaterial.color, bob.GetComponent<Renderer>().material.color);
        // A shot pushes the target along the shooter's view direction.
        Assert.True(Vector3.Dot(bob.GetComponent<Rigidbody>().velocity, view.forward) > 0f);

        PlaceInFront(bob.gameObject, view, 1.8f);
        // Melee (Mouse1) reaches 1.8 units and deals 20, taking Bob from 90 to 70.
        Run("press Mouse1", "wait 0.3");
        Assert.Equal(70f, bob.health);

        // A killing shot restores full health, moves the player to their team's spawn and adds a
        // kill-feed line.
        bob.health = 5f;
        PlaceInFront(bob.gameObject, view, 5f);
        shown = Run("press Fire1", "wait 0.3", "show");
        Assert.Equal(100f, bob.health);
        AssertAtSpawn("PathogenSpawnpoint", bob.gameObject);
        Assert.Contains("Bob was dissolved by Ann", shown);
    }

    [Fact]
    public void ObjectiveShotsFollowTheShootersTeamAndSameTeamFireDoesNothing()
    {
        // Hosting as class 3, which this test finds as Bacteria, makes Ann a pathogen. A
        // pathogen's shot takes 5 from an objective.
        Host(3);
        StopBots();
        // Setting gameStarted skips the 30 s countdown.
        Find<GameManager>("GameManager").gameStarted = true;
        Transform view = Find<PlayerMotor>("Bacteria(Clone)").cam.transform;
        ObjectiveBehavior atrium = Find<ObjectiveBehavior>("Right Atrium");
        PlaceInFront(atrium.gameObject, view, 6f);
        Run("press Fire1", "wait 0.05");
        Assert.Equal(95f, atrium.health);
        atrium.gameObject.SetActive(false);

        // Class 4 is Virus, which is on the same team, so the shot must leave Bob at full health.
        Join("Bob", 4);
        PlayerMotor mate = Find<PlayerMotor>("Virus(Clone)");
        PlaceInFront(mate.gameObject, view, 5f);
        Run("press Fire1", "wait 0.3");
        Assert.Equal(100f, mate.health);
    }

    [Fact]
    public void BotsSeeEngageAndWorkTheirObjectiveAndRespawnAtTheirSide()
    {
        Round();
        // Bots must run for a while without logging an exception.
        Assert.DoesNotContain("Exception", Run("wait 0.5"));
        StopBots();
        PrioritiesAI[] immune = Bots("Immunity"), pathogens = Bots("Pathogen");
        ObjectiveBehavior ventricle = Find<ObjectiveBehavior>("Left Ventricle");
        // An immune bot near its objective heals it above 150 and picks it as its closest
        // objective.
        ventricle.health = 150f;
        immune[0].enabled = pathogens[0].enabled = true;
        pathogens[0].transform.position = new Vector3(-40f, 5f, 0f);
        immune[0].transform.position = new Vector3(8f, 5f, 0f);
        immune[0].transform.rotation = Quaternion.Euler(0f, 90f, 0f);
        Run("wait 3");
        Assert.True(ventricle.health > 150f);
        Assert.Same(ventricle.gameObject, immune[0].closestObj);

        // With an enemy in view, the immune bot switches to priority 2 and damages it.
        PlaceInFront(pathogens[1].gameObject, immune[0].transform, 8f);
        Run("wait 1.2");
        Assert.Equal(2, immune[0].priority);
        Assert.True(pathogens[1].health < 100f);

        // Bots also engage human players, not only other bots.
        Join("Cid", 4);
        PlayerMotor cid = Find<PlayerMotor>("Virus(Clone)");
        pathogens[1].transform.position = new Vector3(-40f, 5f, 10f);
        PlaceInFront(cid.gameObject, immune[0].transform, 8f);
        Assert.DoesNotContain("Exception", Run("wait 1.2"));
        Assert.True(cid.health < cid.maxHealth);

        // A pathogen bot left alone for 20 s damages the ventricle.
        immune[0].enabled = false;
        ventricle.health = 200f;
        Run("wait 20");
        Assert.True(ventricle.health < 200f);
        Assert.Same(ventricle.gameObject, pathogens[0].closestObj);

        // A dead bot respawns at its team spawn with full health and its own material back.
        pathogens[0].health = 0f;
        pathogens[0].SetMaterial(Color.red);
        Run("wait 0.05");
        Assert.Equal(100f, pathogens[0].health);
        AssertAtSpawn("PathogenSpawnpoint", pathogens[0].gameObject);
        Assert.Equal(pathogens[0].currentMaterial, pathogens[0].GetComponent<Renderer>().material.color);
    }

    [Fact]
    public void ObjectiveShotClampsTintAndSizeFollowHealthAndHealthSyncsEachFrame()
    {
        // This plays the scene without hosting. Shot clamps at 100 when healing and at 0 when
        // damaging.
        Play("Heart", "wait 0.1");
        ObjectiveBehavior atrium = Find<ObjectiveBehavior>("Right Atrium");
        atrium.health = 98f;
        atrium.Shot(5f, true);
        Assert.Equal(100f, atrium.health);
        atrium.health = 3f;
        atrium.Shot(5f, false);
        Assert.Equal(0f, atrium.health);
        Run("wait 0.05");
        Assert.True(atrium.isDead);
        // A dead objective has a scale of 6 and a green value of 1.3.
        Assert.Equal(6f, atrium.transform.localScale.x, 3);
        Assert.Equal(1.3f, atrium.GetComponent<Renderer>().material.color.g, 3);

        Host(0);
        atrium = Find<ObjectiveBehavior>("Right Atrium");
        atrium.Shot(10f, false);
        // A shot on the host sets dirty bit 1. The next frame sends the change and clears the bit.
        Assert.Equal(1u, atrium.syncVarDirtyBits);
        Run("wait 0.02");
        Assert.Equal(0u, atrium.syncVarDirtyBits);
        Assert.Equal(90f, atrium.health);
    }

    [Fact]
    public void KillFeedDrawsEachEntryTopRightUntilItsTimeIsUp()
    {
        Host(0);
        Killfeed feed = Find<Killfeed>("GameManager");
        // Entries are 2 s apart. Both are drawn at (1030, 0).
        feed.CmdServer_SendKillFeed("Ann", string.Empty, "Bob");
        Run("wait 2");
        feed.CmdServer_SendKillFeed("Bob", string.Empty, "Ann");
        string shown = Run("wait 0.1", "show");
        Assert.Contains("gui label at (1030, 0) Bob was dissolved by Ann", shown);
        Assert.Contains("gui label at (1030, 0) Ann was dissolved by Bob", shown);

        // The first entry is gone at age 5.1 s and the second is still shown at age 3.1 s, so an
        // entry lasts between those two times.
        shown = Run("wait 3", "show");
        Assert.DoesNotContain("Bob was dissolved by Ann", shown);
        Assert.Contains("Ann was dissolved by Bob", shown);
        Assert.DoesNotContain("dissolved", Run("wait 2", "show"));
    }

    [Fact]
    public void FallenCellsReturnToTheirTeamsSpawn()
    {
        Round();
        StopBots();
        GameObject ann = GameObject.Find("B Cell(Clone)"), bob = GameObject.Find("Bacteria(Clone)");
        // A height of 0, or below it, counts as fallen, and the cell goes back to its team's
        // spawn.
        ann.transform.position = new Vector3(0f, 0f, 0f);
        bob.transform.position = new Vector3(5f, -3f, 0f);
        Run("wait 0.05");
        AssertAtSpawn("Spawnpoint", ann);
        AssertAtSpawn("PathogenSpawnpoint", bob);
    }

    [Fact]
    public void DisconnectOnTheHostFlagsPlayersStopsTheMatchAndClearsEveryCell()
    {
        Round();
        PlayerMotor ann = Find<PlayerMotor>("B Cell(Clone)"), bob = Find<PlayerMotor>("Bacteria(Clone)");
        Assert.DoesNotContain("Exception", Run("click NetworkManager Disconnect"));
        string log = Run("wait 0.05", "show");
        Assert.True(ann.shouldDisconnect && bob.shouldDisconnect);
        Assert.False(NetworkServer.active);
        // The matchmaker survives the disconnect, so the match list still works and shows no open
        // matches.
        Assert.NotNull(Find<NetManagerCustom>("NetworkManager").matchMaker);
        Assert.Empty(GameObject.FindGameObjectsWithTag("Immunity").Concat(GameObject.FindGameObjectsWithTag("Pathogen")));
        Assert.Contains("canvas Main Menu", log);
        Assert.DoesNotContain("canvas PlayerHUD", log);
        Assert.Equal("Main Menu", Find<MenuManager>("NetworkManager").curMenu.name);
        Assert.True(Cursor.visible && Cursor.lockState == CursorLockMode.None);
        Assert.NotNull(GameObject.Find("Main Camera"));
        Assert.Contains("No matches open", Run(ListMatches));

        // A second match can be hosted without a username. No cells exist until a class is picked.
        log = Run("click NetworkManager GoToPlay", "click NetworkManager GoToCreate", "set Match Name Second", "click NetworkManager CreateGame", "wait 0.1", "show");
        Assert.Contains("canvas Spawn Menu", log);
        Assert.Empty(GameObject.FindGameObjectsWithTag("Immunity").Concat(GameObject.FindGameObjectsWithTag("Pathogen")));
        Run("click NetworkManager NetworkHUD.SpawnClicked 2", "wait 0.1");
        Assert.True(Find<PlayerMotor>("Macrophage(Clone)").isLocalPlayer);
    }

    [Fact]
    public void DefaultSpawningManagerAddsThePlayerPrefab()
    {
        // The stock Spawn Manager path spawns the default player prefab as the local player.
        Play("Heart", SkipIntro.Concat(new[] { "click Spawn Manager StartHost", "wait 0.1" }).ToArray());
        PlayerMotor player = Find<PlayerMotor>("B Cell(Clone)");
        Assert.True(player.isLocalPlayer);
        Assert.True(NetworkServer.active);
    }
}

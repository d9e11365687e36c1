using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static HostDriver;

public class SingleplayerTests
{
    static string Scene() { return SceneManager.GetActiveScene().name; }

    static void AiEnabled(bool expected)
    {
        // FindObjectsOfTypeAll also returns inactive bots, so every bot is checked.
        foreach (SingleplayerAI ai in Resources.FindObjectsOfTypeAll<SingleplayerAI>()) Assert.Equal(expected, ai.enabled);
    }

    /// <summary>Lungs after Space's hand-off, with the bots held still so only the player acts.</summary>
    static GameObject LungsWithBotsStill()
    {
        Play("Lungs", "wait 0.1", "press Space", "wait 0.1");
        // Only bots that already exist are held still. Bots spawned later still act.
        foreach (SingleplayerAI ai in Resources.FindObjectsOfTypeAll<SingleplayerAI>()) ai.enabled = false;
        return GameObject.Find("Player");
    }

    [Fact]
    public void StartingSingleplayerFadesOutThenLoadsTheOffice()
    {
        string shown = Play("Heart", SkipIntro);
        shown = Run("click NetworkManager CmdStartSinglePlayer", "wait 0.4", "show");
        // Halfway through the fade the scene is still Heart. The Office loads about 0.9 s after
        // the click.
        Assert.Contains("gui texture Blank alpha 0.5", shown);
        Assert.Equal("Heart", Scene());

        Run("wait 0.5");
        Assert.Equal("Office", Scene());
    }

    [Fact]
    public void OfficeWakesThePlayerWhoThenWalksIntoTheDoorAndComputerDialogues()
    {
        Assert.Contains("text Message: I am regist", Play("Office", "wait 6", "show"));
        GameObject player = GameObject.Find("Player");
        PlayerMove move = player.GetComponent<PlayerMove>();
        // The player cannot move until the wake-up sequence finishes, which takes under 80 s.
        Assert.False(move.enabled);

        Run("wait 80");
        Assert.True(move.enabled && player.GetComponent<CharacterController>().enabled);
        Assert.Equal(new Vector3(18.7f, 5.8f, -8.1f), player.transform.position);
        Assert.Equal("DocBot Leaves", Find<Animator>("DocBot").runtimeAnimatorController.name);
        Assert.Equal(0.1f, Find<AudioSource>("GameManager").volume);

        // Walking into the door starts its dialogue and stops movement until the dialogue ends.
        Assert.Contains("text Message: The", Run("axis Vertical 1", "wait 0.3", "axis Vertical 0", "wait 0.3", "show"));
        Assert.False(move.canMove);
        Run("wait 15");
        Assert.True(move.doorDone && move.canMove);
        Assert.DoesNotContain("text Message:", Run("wait 1", "show"));

        Run("axis Mouse X 1", "wait 1.2", "axis Mouse X 0");
        Assert.Equal(180f, player.transform.eulerAngles.y, 1);
        Assert.Contains("text Message: I can", Run("axis Vertical 1", "wait 0.5", "axis Vertical 0", "wait 0.5", "show"));
        // Reaching the computer opens its screen and places the player at a fixed spot.
        Assert.Contains("canvas Computer Screen", Run("wait 23", "show"));
        Assert.Equal(new Vector3(-2.77f, 1.06f, -3.16f), player.transform.position);

        // The scroll wheel moves the player's height to 1.4 here.
        Run("axis Mouse ScrollWheel 0.2", "wait 0.3");
        Assert.Equal(1.4f, player.transform.position.y, 4);

        Run("click DocBot GoToLungs", "wait 0.05");
        Assert.Equal("Lungs", Scene());
    }

    [Fact]
    public void SpaceEndsTheOfficeTextSequenceForGood()
    {
        // Space skips the office text for good: the Message object is removed and the controller
        // is disabled.
        string log = Play("Office", "wait 6", "press Space", "wait 10", "show");
        Assert.Contains("IM ALLIVE", log);
        Assert.Null(GameObject.Find("Message"));
        Assert.False(Find<TextController>("GameManager").enabled);
    }

    [Fact]
    public void LungsNarrationEndsInTheHandOff()
    {
        Assert.Contains("text Message: Alright, Cell Team 6", Play("Lungs", "wait 5", "show"));
        PlayerMove move = Find<PlayerMove>("Player");
        // During the narration, the player and every bot are disabled and the player faces 180.
        Assert.False(move.enabled);
        AiEnabled(false);
        Assert.Equal(180f, move.transform.eulerAngles.y, 1);

        // The hand-off comes within 42 s and starts a round clock under five minutes.
        Assert.Contains("text Timer: 4:5", Run("wait 42", "show"));
        Assert.True(move.enabled && move.canShoot);
        AiEnabled(true);
    }

    [Fact]
    public void IntestineHasItsOwnNarrationTimedBySpeed()
    {
        Program.Start("Intestine");
        // At speed 2 the hand-off falls between 13.5 s and 14 s.
        Find<LungsBehaviour>("Level Manager").speed = 2f;
        Assert.Contains("text Message: Okay team", Run("wait 3", "show"));
        Run("wait 10.5");
        Assert.False(Find<PlayerMove>("Player").enabled);
        Run("wait 0.5");
        Assert.True(Find<PlayerMove>("Player").enabled);
        AiEnabled(true);
    }

    [Fact]
    public void SpaceSkipsToTheHandOffAndEscapePausesResumesAndLeavesWithTimeRunning()
    {
        // Space skips the narration straight to the hand-off.
        Play("Lungs", "wait 3", "press Space", "wait 0.1");
        Assert.True(Find<PlayerMove>("Player").canShoot);
        AiEnabled(true);

        Run("press Escape");
        Assert.True(GameObject.Find("Pause Panel") != null && GameObject.Find("Menu Button") != null);
        float paused = Time.time;
        Run("wait 1");
        // Pausing freezes Time.time. Pressing Escape again restores a timeScale of 1.
        Assert.Equal(paused, Time.time);
        Run("press Escape");
        Assert.Null(GameObject.Find("Pause Panel"));
        Assert.Equal(1f, Time.timeScale);

        // Leaving through the pause menu must leave time running, or the office fade would never
        // finish.
        Run("press Escape", "click Level Manager Escape", "wait 0.1", "click NetworkManager CmdStartSinglePlayer", "wait 1");
        Assert.Equal("Office", Scene());
    }

    [Fact]
    public void LungsRoundPlaysOutAndTheResultIsCarriedBackToTheHeart()
    {
        Play("Lungs", "wait 0.1", "press Space", "wait 10");
        Leader leader = Find<Leader>("Level Manager");
        Assert.True(leader.first.isPlaying && !leader.second.isPlaying);
        Run("wait 225");
        // The leader's first track gives way to the second somewhere between 10 s and 235 s after
        // the hand-off.
        Assert.True(!leader.first.isPlaying && leader.second.isPlaying);

        string shown = Run("wait 66", "show");
        string result = leader.difference > 0 ? "IMMUNES WIN" : leader.difference < 0 ? "PATHOGENS WIN" : "TIE?";
        Assert.Contains("text Timer: " + result, shown);
        bool immWin = Find<didWin>("didWin").immWin;
        Assert.Equal(leader.difference > 0, immWin);

        // The result is kept in didWin across the load back to the Heart scene.
        Run("wait 5");
        Assert.Equal("Heart", Scene());
        Assert.Equal(immWin, Find<didWin>("didWin").immWin);
        Assert.NotNull(GameObject.Find("Video"));
    }

    [Fact]
    public void LeaderScoresObjectivesOffHalfWhileTheClockRunsAndNamesTheWinnerFromTheDifference()
    {
        Play("Lungs", "wait 1");
        Leader leader = Find<Leader>("Level Manager");
        // No points are scored before the hand-off.
        Assert.Equal(0f, leader.imunPoints);

        SingleplayerObjective[] alveoli = Resources.FindObjectsOfTypeAll<SingleplayerObjective>();
        foreach (SingleplayerObjective o in alveoli) o.health = 50f;
        Run("press Space", "wait 1");
        // Objectives at exactly 50 score for neither side.
        Assert.Equal(0f, leader.pathPoints);
        Assert.Equal(0f, leader.imunPoints);

        alveoli[0].health = alveoli[1].health = 49f;
        alveoli[2].health = alveoli[3].health = 51f;
        Run("wait 1");
        // Below 50 scores for the pathogens. An even split of two at 49 and two at 51 still ends
        // in a tie.
        Assert.True(leader.pathPoints > 0f);
        leader.timeLeft = 0f;
        Assert.Contains("text Timer: TIE?", Run("wait 0.1", "show"));
        Assert.False(Find<didWin>("didWin").immWin);
        // Once the clock is out, changing health no longer changes the result.
        foreach (SingleplayerObjective o in alveoli) o.health = 80f;
        Assert.Contains("text Timer: TIE?", Run("wait 1", "show"));

        foreach (bool immunes in new[] { true, false })
        {
            Play("Lungs", "wait 0.1", "press Space");
            foreach (SingleplayerObjective o in Resources.FindObjectsOfTypeAll<SingleplayerObjective>()) o.health = immunes ? 80f : 10f;
            Run("wait 0.5");
            leader = Find<Leader>("Level Manager");
            leader.timeLeft = 0f;
            Assert.Contains(immunes ? "text Timer: IMMUNES WIN" : "text Timer: PATHOGENS WIN", Run("wait 0.1", "show"));
            Assert.Equal(immunes, Find<didWin>("didWin").immWin);
            // The result image turns green for an immune win and red for a pathogen win.
            Assert.True(immunes ? leader.img.color.g > 0f && leader.img.color.r == 0f : leader.img.color.r > 0f && leader.img.color.g == 0f);
        }
    }

    [Fact]
    public void PlayerShootsAPathogenAndHealsAnAlveolusUpToItsMaximum()
    {
        GameObject player = LungsWithBotsStill();
        GameObject bacterium = GameObject.Find("Bacterium 1");
        bacterium.transform.position = new Vector3(0f, 1f, -12f);

        // Six shots take the bacterium from 100 to 70, which is 5 per shot, and push it toward +z.
        string shown = Run("press Fire1", "press Fire1", "press Fire1", "press Fire1", "press Fire1", "press Fire1", "wait 0.1", "show");
        Assert.Equal(70f, bacterium.GetComponent<SingleplayerAI>().health);
        Assert.Contains("text Health Info: Pathogen with 70 health", shown);
        Assert.NotNull(GameObject.Find("Antibody(Clone)"));
        Run("wait 0.2");
        Assert.True(bacterium.GetComponent<Rigidbody>().velocity.z > 0f);

        SingleplayerObjective alveolus = Find<SingleplayerObjective>("Alveolus 1");
        bacterium.SetActive(false);
        alveolus.transform.position = new Vector3(0f, 1f, -14f);
        // A shot on an alveolus heals it and clamps at 100.
        alveolus.health = 97f;
        Run("press Fire1", "wait 0.1");
        Assert.Equal(100f, alveolus.health);
        Run("wait 2");
        Assert.Null(GameObject.Find("Antibody(Clone)"));
    }

    [Fact]
    public void BotsPickTheirObjectiveAndEngageWhatTheySee()
    {
        Play("Intestine", "wait 0.1", "press Space");
        foreach (SingleplayerAI ai in Resources.FindObjectsOfTypeAll<SingleplayerAI>()) ai.enabled = ai.tag == "Immunity";
        GameObject.Find("Immune Cell 1").transform.rotation = Quaternion.Euler(0f, 180f, 0f);
        Assert.DoesNotContain("Exception", Run("wait 1"));
        // With no enemy in view, the immune bot takes priority 3.
        Assert.Equal(3, Find<SingleplayerAI>("Immune Cell 1").priority);

        Play("Lungs", "wait 0.1", "press Space", "wait 0.1");
        SingleplayerObjective[] alveoli = Resources.FindObjectsOfTypeAll<SingleplayerObjective>();
        foreach (SingleplayerObjective o in alveoli) o.health = 100f;
        // The dead alveolus draws an immune bot, and the half-health one draws a pathogen bot.
        alveoli[2].health = 0f;
        alveoli[3].health = 50f;
        GameObject newcomer = (GameObject)Object.Instantiate(GameObject.Find("Bacterium 3"), GameObject.Find("Immune Cell 1").transform.position + new Vector3(0f, 0f, 6f), Quaternion.identity);
        newcomer.GetComponent<SingleplayerAI>().enabled = false;
        Assert.DoesNotContain("Exception", Run("wait 0.5"));

        Assert.Same(alveoli[2].gameObject, Find<SingleplayerAI>("Immune Cell 2").closestObj);
        Assert.Same(alveoli[3].gameObject, Find<SingleplayerAI>("Bacterium 2").closestObj);
        Assert.Equal(2, Find<SingleplayerAI>("Immune Cell 1").priority);
        Assert.DoesNotContain("Exception", Run("wait 1"));
        Assert.True(newcomer.GetComponent<SingleplayerAI>().health < 100f);
    }

    [Fact]
    public void ABotShootsThePlayerWhoFlashesRedThenGetsHisOwnColourBack()
    {
        GameObject player = LungsWithBotsStill();
        Color own = player.GetComponent<Renderer>().material.color;
        SingleplayerAI bacterium = Find<SingleplayerAI>("Bacterium 1");
        // The bot faces +z toward the player from 28 units away.
        bacterium.transform.position = new Vector3(0f, 1f, -28f);
        bacterium.transform.rotation = Quaternion.identity;
        bacterium.enabled = true;

        Assert.DoesNotContain("Exception", Run("wait 1.5"));
        Assert.True(player.GetComponent<PlayerMove>().health <= 90f);
        bacterium.enabled = false;
        Run("wait 0.3");
        Assert.Equal(own, player.GetComponent<Renderer>().material.color);
    }

    [Fact]
    public void AlveolusShotClampsAtBothEndsAndTintAndSizeFollowHealth()
    {
        Play("Lungs", "wait 0.1");
        SingleplayerObjective alveolus = Find<SingleplayerObjective>("Alveolus 1");
        alveolus.health = 98f;
        alveolus.Shot(5f, true);
        Assert.Equal(100f, alveolus.health);
        Run("wait 0.05");
        // At full health an alveolus has a scale of 3 and a green value of 0.3. At zero health
        // these become 6 and 1.3.
        Assert.Equal(3f, alveolus.transform.localScale.x, 3);
        Assert.Equal(0.3f, alveolus.GetComponent<Renderer>().material.color.g, 3);

        alveolus.health = 3f;
        alveolus.Shot(5f, false);
        Assert.Equal(0f, alveolus.health);
        Run("wait 0.05");
        Assert.True(alveolus.isDead);
        Assert.Equal(6f, alveolus.transform.localScale.x, 3);
        Assert.Equal(1.3f, alveolus.GetComponent<Renderer>().material.color.g, 3);
    }

    [Fact]
    public void DeadBotsAndADeadPlayerReturnToASpawnpoint()
    {
        Play("Lungs", "wait 0.1", "press Space", "wait 0.1");
        SingleplayerAI bot = Find<SingleplayerAI>("Bacterium 1");
        PlayerMove player = Find<PlayerMove>("Player");
        // Zero health and negative health both count as dead.
        bot.health = 0f;
        player.health = -5f;
        Run("press Escape");

        Assert.Equal(100f, bot.health);
        Assert.Equal(100f, player.health);
        foreach (Component cell in new Component[] { bot, player })
            Assert.Contains(cell.transform.position, new[] { GameObject.Find("Spawnpoint 1").transform.position, GameObject.Find("Spawnpoint 2").transform.position });
    }

    [Fact]
    public void BriefingLinesThenPlayerAndBothSidesGo()
    {
        Assert.Contains("text Message: Listen up", Play("Briefing", "wait 3", "show"));
        AiEnabled(false);
        Run("wait 60");
        PlayerMove move = Find<PlayerMove>("Player");
        Assert.True(move.enabled && move.canShoot);
        AiEnabled(true);
    }

    [Fact]
    public void AntibodyFliesForwardAndIsDestroyedWhenItHitsSomething()
    {
        LungsWithBotsStill();
        // The bacterium sits in the antibody's path, so the antibody hits it and is destroyed.
        GameObject.Find("Bacterium 1").transform.position = new Vector3(0f, 1f, -9f);
        Run("press Fire1");
        Transform antibody = GameObject.Find("Antibody(Clone)").transform;
        float z = antibody.position.z;
        Run("wait 0.2");
        // The antibody travels 4 units in 0.2 s, which is 20 units/s.
        Assert.Equal(z + 4f, antibody.position.z, 0);
        Run("wait 0.4");
        Assert.Null(GameObject.Find("Antibody(Clone)"));
    }

    [Fact]
    public void RaycastProbeLogsWhatIsInFront()
    {
        // A probe raycasts from the test object and logs the first thing it hits.
        Assert.Contains("Alveolus 1 WAS hIT BY THE TEST", Play("Briefing", "wait 0.05"));
    }
}

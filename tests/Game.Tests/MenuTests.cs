using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static HostDriver;

public class MenuTests
{
    static void AssertMenuCameOn()
    {
        Assert.Null(GameObject.Find("Video"));
        Assert.Null(GameObject.Find("Video Camera"));
        Assert.True(Find<Camera>("Main Camera").enabled);
        Assert.True(Find<AudioSource>("Main Camera").enabled);
        Assert.True(Find<Canvas>("Main Menu").enabled);
    }

    [Fact]
    public void IntroMoviePlaysToItsEndThenFadesToTheMenu()
    {
        Play("Heart", "wait 10");
        Video video = Find<Video>("Video");
        Assert.Equal("Online Intro", video.GetComponent<Renderer>().material.mainTexture.name);
        Assert.True(video.GetComponent<AudioSource>().isPlaying);
        Assert.DoesNotContain("canvas Main Menu", Run("show"));

        Assert.Contains("gui texture Blank alpha", Run("wait 10.5", "show"));
        Run("wait 0.6");
        AssertMenuCameOn();
    }

    [Fact]
    public void IntroCanBeSkippedOnlyOnceThreeSecondsOfSoundHavePlayed()
    {
        Play("Heart", "wait 2", "press Space", "wait 1");
        Assert.NotNull(GameObject.Find("Video"));

        Run("press Mouse0", "wait 0.9");
        AssertMenuCameOn();
    }

    [Fact]
    public void BackFromTheLungsByEscapeTheMenuComesWithoutTheMovie()
    {
        Play("Lungs", "wait 0.1", "click Level Manager Escape", "wait 0.1");
        Assert.Equal("Heart", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        AssertMenuCameOn();
    }

    [Fact]
    public void BackgroundPansAlongZAndTurnsBackAtTheBound()
    {
        Play("Heart", "wait 1");
        Transform camera = GameObject.Find("Main Camera").transform;
        Assert.Equal(new Vector3(45f, 10f, -4f), camera.position);
        Assert.Equal(270f, camera.eulerAngles.y, 3);

        Run("wait 7.5");
        float z = camera.position.z;
        Run("wait 0.5");
        Assert.True(camera.position.z < z && z <= 32.2f);
    }

    [Fact]
    public void MenuButtonsShowTheirCanvasAndCurMenuFollows()
    {
        Play("Heart", SkipIntro);
        MenuManager menu = Find<MenuManager>("NetworkManager");
        string[][] steps =
        {
            new[] { "GoToPlay", "Play Menu" }, new[] { "GoToJoin", "Join Menu" }, new[] { "GoToCreate", "Create Menu" },
            new[] { "GoToMain", "Main Menu" }, new[] { "goToSing", "Singleplayer Menu" }, new[] { "goToTut0", "Tutorial 0" }, new[] { "goToTut1", "Tutorial 1" },
            new[] { "goToTut2", "Tutorial 2" }, new[] { "GoToMain", "Main Menu" }, new[] { "GoToCredits", "Credits Menu" },
        };
        foreach (string[] step in steps)
        {
            string shown = Run("click NetworkManager " + step[0], "wait 0.05", "show");
            Assert.Contains("canvas " + step[1], shown);
            Assert.Equal(2, shown.Split("canvas ").Length);
            Assert.Equal(step[1], menu.curMenu.name);
            Assert.True(menu.inMenu);
        }
        Assert.True(GameObject.Find("GameManager").activeSelf);
    }

    [Fact]
    public void WithNoMatchAndNoMenuTheMainMenuIsForcedBack()
    {
        Play("Heart", SkipIntro);
        MenuManager menu = Find<MenuManager>("NetworkManager");
        Canvas gameMenu = Find<Canvas>("Game Menu");
        Find<Canvas>("Main Menu").enabled = false;
        gameMenu.enabled = true;
        menu.curMenu = gameMenu;

        Run("wait 0.1");
        Assert.False(gameMenu.enabled);
        Assert.True(Find<Canvas>("Main Menu").enabled);
        Assert.Equal("Main Menu", menu.curMenu.name);
    }

    [Fact]
    public void OptionsShowSavedPreferencesAndApplySavesThemForTheControls()
    {
        Play("Heart", SkipIntro);
        string shown = Run("click NetworkManager GoToOptions", "wait 0.05", "show");
        Assert.Contains("text Volume Text: Volume: 100", shown);
        Assert.Contains("text Sensitivity Text: Mouse Sensitivity: 3", shown);

        shown = Run("set Volume Slider 0.75", "set Sensitivity Slider 5", "set Graphics Quality 3", "wait 0.05", "show");
        Assert.Contains("text Volume Text: Volume: 75", shown);
        Assert.Contains("text Sensitivity Text: Mouse Sensitivity: 5", shown);
        Assert.Contains("text Graphics Quality Label: Good", shown);

        Run("click NetworkManager ApplyOptions", "wait 0.05");
        Assert.True(Find<Canvas>("Main Menu").enabled);
        Assert.Equal(3, QualitySettings.GetQualityLevel());
        Assert.Equal(0.75f, PlayerPrefs.GetFloat("Volume", 1f));

        Run("click NetworkManager GoToPlay", "click NetworkManager GoToCreate", "set Match Name Arena", "click NetworkManager CreateGame",
            "click NetworkManager NetworkHUD.SpawnClicked 0", "wait 0.1");
        Assert.Equal(5f, Field(GameObject.Find("B Cell(Clone)").GetComponent<PlayerController>(), "mouseSensitivity"));

        Run("click NetworkManager CmdStartSinglePlayer", "wait 1", "wait 86");
        Assert.Equal(5f, Find<PlayerMove>("Player").mouseSensitivity);
    }

    [Fact]
    public void ExitEndsTheProgram()
    {
        TextReader input = System.Console.In;
        TextWriter console = System.Console.Out;
        StringWriter output = new StringWriter();
        System.Console.SetIn(new StringReader("click NetworkManager Exit\nshow\n"));
        System.Console.SetOut(output);
        try
        {
            Program.Main(new string[0]);
        }
        finally
        {
            System.Console.SetIn(input);
            System.Console.SetOut(console);
        }
        Assert.True(Engine.quit);
        Assert.DoesNotContain("scene Heart", output.ToString());
    }

    [Fact]
    public void FanTurnsRotSpeedDegreesAFrameAboutY()
    {
        Play("Heart", "wait 0.1");
        Assert.Equal(30f, GameObject.Find("Blades").transform.localEulerAngles.y, 3);
    }
}

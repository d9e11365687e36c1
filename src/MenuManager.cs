/*
 * Switches between menu canvases by hiding the canvas in curMenu, showing the target and storing
 * the target back in curMenu. Update derives inMenu from whether curMenu is one of the menu
 * canvases, and while the options canvas is open it refreshes the slider labels. The options
 * screen reads the stored quality, sensitivity and volume into its controls when it opens and
 * writes them to PlayerPrefs on apply. Other buttons load the Intestine or Lungs scene or quit.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MenuManager : MonoBehaviour
{
    [SerializeField]
    private GameObject gameManager;
    [SerializeField]
    private Canvas playMenu;
    [SerializeField]
    private Canvas mainMenu;
    [SerializeField]
    private Canvas playerHUD;

    [SerializeField]
    private Canvas spawnMenu;
    [SerializeField]
    private Canvas gameMenu;
    [SerializeField]
    private Canvas creditsMenu;

    [SerializeField]
    private Canvas tutorial0;
    [SerializeField]
    private Canvas tutorial1;
    [SerializeField]
    private Canvas tutorial2;

    [SerializeField]
    private Canvas singleplayer;

    [SerializeField]
    private Canvas joinMenu;
    [SerializeField]
    private Canvas createMenu;
    [SerializeField]
    private Canvas optionsMenu;

    // Graphics, volume, and sensitivity options
    [SerializeField]
    private Dropdown graphicsQuality;
    [SerializeField]
    private Text volumeText;
    [SerializeField]
    private Slider volumeSlider;
    [SerializeField]
    private Text sensitivityText;
    [SerializeField]
    private Slider sensitivitySlider;

    // Logic control
    public Canvas curMenu;

    /// <summary>
    /// True when curMenu is a menu canvas; gameMenu and playerHUD are not in the list, so either of
    /// them as curMenu makes it false.
    /// </summary>
    public bool inMenu;

    //Graphics and Audio controll
    public float volume;
    public float sensitivity;

    void Start()
    {
        curMenu = mainMenu;

        // Keys and defaults match GoToOptions and ApplyOptions: 3 for sensitivity and 1 for volume
        // when nothing is stored.
        sensitivity = PlayerPrefs.GetFloat("Sensitivity", 3f);
        volume = PlayerPrefs.GetFloat("Volume", 1f);
    }

    void Update()
    {
        if (curMenu == mainMenu || curMenu == joinMenu || curMenu == createMenu || curMenu == tutorial0 || curMenu == tutorial1 || curMenu == tutorial2 || curMenu == creditsMenu || curMenu == playMenu || curMenu == singleplayer || curMenu == spawnMenu || curMenu == optionsMenu)
        {
            inMenu = true;
        }
        else
        {
            inMenu = false;
        }

        // Update options volume and sensitivity values
        if (curMenu == optionsMenu)
        {
            // Volume is shown as a percentage, so a slider value of 0.75 prints Volume: 75;
            // sensitivity is only rounded, so 3.4 prints 3.
            volumeText.text = "Volume: " + Mathf.Round(volumeSlider.value * 100f);
            sensitivityText.text = "Mouse Sensitivity: " + Mathf.Round(sensitivitySlider.value);
        }
    }

    /////////////////// Go to Menu Functions

    public void goToIntestines()
    {
        SceneManager.LoadScene("Intestine");
    }

    public void goToLungs()
    {
        SceneManager.LoadScene("Lungs");
    }

    public void goToTut0()
    {
        // Each switch needs curMenu to hold a canvas, which Start sets to mainMenu.
        curMenu.enabled = false;
        tutorial0.enabled = true;
        curMenu = tutorial0;
    }

    public void goToSing()
    {
        curMenu.enabled = false;
        singleplayer.enabled = true;
        curMenu = singleplayer;
    }

    public void goToTut1()
    {
        curMenu.enabled = false;
        tutorial1.enabled = true;
        curMenu = tutorial1;
    }

    public void goToTut2()
    {
        curMenu.enabled = false;
        tutorial2.enabled = true;
        curMenu = tutorial2;
    }

    // Menu intent button
    public void GoToPlay()
    {
        curMenu.enabled = false;
        playMenu.enabled = true;
        curMenu = playMenu;
        // Besides swapping canvases, opening the play menu also activates the game manager object.
        gameManager.SetActive(true);
    }

    /// <summary>
    /// Disables curMenu and a fixed list of canvases, so the main menu shows alone from any of
    /// them.
    /// </summary>
    public void GoToMain()
    {
        print("Go TO Main");
        // Back button from all other canvases
        curMenu.enabled = false;
        mainMenu.enabled = true;
        creditsMenu.enabled = false;
        playMenu.enabled = false;
        playerHUD.enabled = false;
        tutorial0.enabled = false;
        tutorial1.enabled = false;
        tutorial2.enabled = false;
        optionsMenu.enabled = false;
        curMenu = mainMenu;
    }

    public void GoToCredits()
    {
        // Unlike the other switches, this hides mainMenu rather than curMenu, whatever curMenu
        // holds.
        mainMenu.enabled = false;
        creditsMenu.enabled = true;
        curMenu = creditsMenu;
    }

    public void GoToJoin()
    {
        curMenu.enabled = false;
        joinMenu.enabled = true;
        curMenu = joinMenu;
    }

    public void GoToCreate()
    {
        curMenu.enabled = false;
        createMenu.enabled = true;
        curMenu = createMenu;
    }

    public void GoToOptions()
    {
        // Updates slider values when the menu opens
        graphicsQuality.value = QualitySettings.GetQualityLevel();
        // The dropdown index is used as the quality level index, which ApplyOptions passes back to
        // SetQualityLevel.
        sensitivitySlider.value = PlayerPrefs.GetFloat("Sensitivity", 3f);
        volumeSlider.value = PlayerPrefs.GetFloat("Volume", 1f);

        // Swap to the options menu
        curMenu.enabled = false;
        optionsMenu.enabled = true;
        curMenu = optionsMenu;
    }

    /// <summary>
    /// Settings are saved only here. Leaving options through GoToMain without applying leaves
    /// PlayerPrefs unchanged, and the next GoToOptions reloads the stored values.
    /// </summary>
    public void ApplyOptions()
    {
        QualitySettings.SetQualityLevel(graphicsQuality.value);
        PlayerPrefs.SetFloat("Sensitivity", sensitivitySlider.value);
        PlayerPrefs.SetFloat("Volume", volumeSlider.value);

        GoToMain();
    }
    
    public void Exit()
    {
        Application.Quit();
    }
}

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

/// <summary>
/// Runs the round countdown and the cardiac-arrest countdown from the three objectives' health, and
/// writes both to the Timer text.
/// </summary>
public class GameManager : NetworkBehaviour {
    #region Varibles
    /// <summary>
    /// Whether the game has started
    /// </summary>
    [SyncVar]
    public bool gameStarted;

    /// <summary>
    /// The 5 minute countdown
    /// </summary>
    public float timer;

    /// <summary>
    /// The number that the timer needs to reach to be considered done
    /// </summary>
    public float startTime;

    /// <summary>
    /// The time left in seconds
    /// </summary>
    public float currentTime;

    /// <summary>
    /// The number of seconds
    /// </summary>
    public int totSeconds;

    /// <summary>
    /// Seconds left after dividing by minutes
    /// </summary>
    public float seconds;

    /// <summary>
    /// Minutes left
    /// </summary>
    public float minutes;

    /// <summary>
    /// Whether the player meet the requirements for cardiac arrest
    /// </summary>
    public bool cardiacArrest;

    /// <summary>
    /// The time left until the pathogens up
    /// </summary>
    public float caTime;

    /// <summary>
    /// The first objective, becasue we are taking about biology
    /// </summary>
    [SerializeField]
    private ObjectiveBehavior obj1;

    /// <summary>
    /// The second objective, because we are taking about biology
    /// </summary>
    [SerializeField]
    private ObjectiveBehavior obj2;

    /// <summary>
    /// The third objective, because we are taking about biology
    /// </summary>
    [SerializeField]
    private ObjectiveBehavior obj3;

    /// <summary>
    /// The Start Button for the timer, because I couldn't find one already made
    /// </summary>
    [SerializeField]
    private GameObject gameStartBtn;
    #endregion

    #region GUI
    /// <summary>
    /// The GUI for the timer
    /// </summary>
    public Text guiTimer;
    #endregion

    #region Unity Functions
    private void Awake()
    {
        // Awake runs even when the component is disabled in the scene, so this makes sure Update
        // runs anyway.
        enabled = true;
    } 

	void Start () {
        // 300 seconds shows as 5:00.
        startTime = 300.0f;
        timer = 300.0f;
        gameStarted = false;
        guiTimer = GameObject.Find("Timer").GetComponent<Text>();
	}
	
	void Update () {
        // Turn the timer into something that we can reasonably use
        seconds = (int)timer % 60;
        minutes = (int)timer / 60;

        // If the game started, start the countdown, and start showing GUI timer
        if (gameStarted && cardiacArrest == false)
        {
            // The round clock pauses while cardiac arrest is active.
            timer -= Time.deltaTime;
            guiTimer.text = minutes + ":" + seconds.ToString("00");
        }

        // If the time is up, you won! Yay!
        if (timer < 1.0f)
        {
            guiTimer.text = "IMMUNES WIN!";
            gameStarted = false;
        }

        // If you're losing while the round runs, cardiac arrest!
        if (gameStarted && obj1.health <= 25.0f && obj2.health <= 50.0f && obj3.health <= 25.0f && cardiacArrest == false){
            caTime = 15.0f;
            cardiacArrest = true;
        }

        // Tell you you're losing, countdown to lost
        if (cardiacArrest == true)
        {
            caTime -= Time.deltaTime;
            guiTimer.text = "CARDIAC ARREST! TIME LEFT: " + (int)caTime;

            // If you made progress, let you go back to start
            if (obj2.health == 200.0f || (obj1.health >= 100.0f && obj3.health >= 100.0f))
            {
                cardiacArrest = false;
            }

            // If you didn't already cooperate, GTFO!
            if (caTime <= 0.0f)
            {
                guiTimer.text = "PATHOGENS WIN!";
                gameStarted = false;
            }
        }
    }
    #endregion
}

using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Lungs scoring: awards points per objective every frame, tints the bar, switches the music, runs
/// the 5:00 countdown and hands the result to the next scene.
/// </summary>
public class Leader : MonoBehaviour
{
    /// <summary>
    /// The timer that shows time left
    /// </summary>
    public Text timer;

    /// <summary>
    /// A list of all the objectives in the lungs
    /// </summary>
    private GameObject[] objectives;
    
    /// <summary>
    /// Pathogen points
    /// </summary>
    public float pathPoints;
    
    /// <summary>
    /// Immune points
    /// </summary>
    public float imunPoints;
    
    /// <summary>
    /// The graphic that colors according to who is winning
    /// </summary>
    public Image img;
    
    /// <summary>
    /// The color of the graphic
    /// </summary>
    private Color color;
    
    /// <summary>
    /// The time left
    /// </summary>
    public float timeLeft;
   
    /// <summary>
    /// Seconds left
    /// </summary>
    private float seconds;
    
    /// <summary>
    /// Minutes left
    /// </summary>
    private float minutes;
    
    /// <summary>
    /// The difference in score
    /// </summary>
    public float difference;
    
    /// <summary>
    /// The one who won yayyyy
    /// </summary>
    public GameObject didWin;
    
    /// <summary>
    /// Whether it's the final second
    /// </summary>
    private bool endPhase;

    /// <summary>
    /// Whether the countdown should start
    /// </summary>
    private bool countdown;

    /// <summary>
    /// The first song that should play
    /// </summary>
    public AudioSource first;
    
    /// <summary>
    /// The second song that should play
    /// </summary>
    public AudioSource second;
    
    /// <summary>
    /// whether the first song is playing
    /// </summary>
    private bool isPlayingFirst;

    /// <summary>
    /// whether the second song is playing
    /// </summary>
    private bool isPlayingSecond;

    void Start()
    {
        objectives = GameObject.FindGameObjectsWithTag("Objective");
        timeLeft = 300;
        // endPhase starts true so endGame is started only once when time runs out.
        endPhase = true;
    }

    public void enableTimer()
    {
        countdown = true;
    }

    //Starts Winning Screen after game is complete
    IEnumerator endGame()
    {   print("Running THis bad boy");
        // didWin is kept across the scene load so its immWin value carries into the Heart scene.
        DontDestroyOnLoad(didWin);
        yield return new WaitForSeconds(5);
        SceneManager.LoadScene("Heart");
    }

    #region Unity Functions

    void Update()
    {
        //This condesnses the music change into 7 seconds
        if (countdown) { 
            // Near 70 seconds left, the first track stops and the second starts, each only once.
            // At exactly 70, neither plays until timeLeft drops below it.
            if (timeLeft > 70 && !isPlayingFirst)
            {
                first.Play();
                isPlayingFirst = true;
            }
            else if (timeLeft <= 70)
            {
                first.Stop();

            }
            if (timeLeft < 70 && !isPlayingSecond){
                second.Play();
                isPlayingSecond = true;
            }
        }

        // After time runs out this branch runs every frame. Points no longer accrue, so the
        // winner text and immWin stay as they were when time ran out.
        if (timeLeft <= 0)
        {
            if (endPhase)
            {
                StartCoroutine(endGame());
                endPhase = false;
            }

            // A difference of exactly 0 counts as a tie, and immWin is set to false.
            if (difference > 0)
            {
                timer.text = "IMMUNES WIN";
                didWin.GetComponent<didWin>().immWin = true;
            }
            else if (difference < 0)
            {
                timer.text = "PATHOGENS WIN";
                didWin.GetComponent<didWin>().immWin = false;
            }
            else
            {
                timer.text = "TIE?";
                didWin.GetComponent<didWin>().immWin = false;
            }
        }
        else if(countdown)
        {
            //time left minus the change in time
            timeLeft -= Time.deltaTime;

            // Uses the minutes and seconds computed on the previous frame.
            timer.text = minutes.ToString() + ":" + seconds.ToString("00");
        }

        //This makes time look nice and pretty lol
        seconds = (int)timeLeft % 60;
        minutes = (int)(timeLeft - seconds) / 60;

        //Creates a local color to attach to the red and green based on the difference
        color = img.color;

        //Finds the difference and adds it to the score
        foreach (GameObject obj in objectives)
        {
            // Points accrue only while the match clock runs, not during the narration or after it.
            if (!countdown || timeLeft <= 0)
            {
                break;
            }
            int h = (int)obj.GetComponent<SingleplayerObjective>().health;
            int mH = (int)obj.GetComponent<SingleplayerObjective>().maxHealth;
            // Integer halving: a maxHealth of 101 gives 50, and health exactly at half scores for
            // neither side.
            if (h < mH / 2)
            {
                // Each objective adds deltaTime, so four objectives give a side up to 4 points per
                // second.
                pathPoints += Time.deltaTime;
            }
            else if (h > mH / 2)
            {
                imunPoints += Time.deltaTime;

            }
        }

        difference = imunPoints - pathPoints;

        if (difference > 0)
        {
            color.b = 0;
            color.r = 0;
            // A lead of 100 points maps to full green, and a lead of 50 to 0.5.
            color.g = difference/100f;
        }
        else
        {
            // A difference of zero also lands here, with red at 0.
            color.g = 0;
            color.b = 0;
            color.r = Mathf.Abs(difference) / 100f;
        }
        img.color = color;
    }
    #endregion   
}

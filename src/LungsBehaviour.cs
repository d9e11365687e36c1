/*
 * Runs a level's opening briefing, then hands control to the player and the AI cells, with keys to
 * skip the briefing and to pause. Start collects the tagged objects and the player, then starts
 * Script. Script, or the Space key in Update, does the same handover: it clears the player's
 * animator controller, turns on movement and shooting, starts the Leader timer and enables the AI
 * scripts. Escape in Update toggles a pause panel through timeScale, and the Escape method loads
 * the Heart scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LungsBehaviour : MonoBehaviour
{
    private GameObject player;
    private TextController txtCtrl;

    private GameObject[] alveoli;

    /// <summary>
    /// These are public and show in the Inspector, but Start replaces both arrays with the objects
    /// tagged Immunity and Pathogen at that moment, so Inspector values are not kept.
    /// </summary>
    public GameObject[] immuneAI;
    public GameObject[] pathAI;

    /// <summary>
    /// Divides each briefing wait, so speed 2 turns the 17 second Intestine wait into 8.5 seconds;
    /// the opening 2 second wait is not scaled.
    /// </summary>
    public float speed;

    public GameObject button;
    public GameObject panel;
    /// <summary>
    /// True while the pause panel is shown; each Escape press flips it.
    /// </summary>
    private bool butEn;

    public GameObject didWin;

    // Use this for initialization
    void Start ()
    {
        DontDestroyOnLoad(didWin);
        txtCtrl = GameObject.Find("GameManager").GetComponent<TextController>();

        alveoli = GameObject.FindGameObjectsWithTag("Objective");

        immuneAI = GameObject.FindGameObjectsWithTag("Immunity");
        pathAI = GameObject.FindGameObjectsWithTag("Pathogen");

        player = GameObject.Find("Player");

        StartCoroutine(Script());
        didWin = GameObject.Find("didWin");
    }
	
	// Update is called once per frame
	void Update ()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            // Stops Script first so the briefing cannot reach its own handover later and run the
            // same enabling a second time.
            StopAllCoroutines();
            player.GetComponent<Animator>().runtimeAnimatorController = null;
            player.GetComponent<PlayerMove>().enabled = true;
            player.GetComponent<PlayerMove>().canShoot = true;

            gameObject.GetComponent<Leader>().enableTimer();

            foreach (GameObject ai in immuneAI)
            {
                // Only immune objects that carry a SingleplayerAI are enabled; other objects
                // tagged Immunity are left as they are.
                if (ai.GetComponent<SingleplayerAI>() != null)
                {
                    ai.GetComponent<SingleplayerAI>().enabled = true;
                    print("Enabled " + ai.name);
                }
            }

            foreach (GameObject ai in pathAI)
            {
                print("Enabled " + ai.name);
                ai.GetComponent<SingleplayerAI>().enabled = true;
            }
        }

        DontDestroyOnLoad(didWin);


        //Pauses game
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;

            //if game isn't paused, pause
            if (butEn == false)
            {
                panel.SetActive(true);
                button.SetActive(true);
                butEn = true;
                // WaitForSeconds counts scaled time, so with timeScale 0 the briefing in Script
                // freezes along with the game.
                Time.timeScale = 0;
            }
            else if (butEn == true)
            {
                panel.SetActive(false);
                button.SetActive(false);
                butEn = false;
                Cursor.lockState = CursorLockMode.Locked;
                Cursor.visible = false;
                Time.timeScale = 1;
            }
        }
    }

    /// <summary>
    /// Clears runVid on the didWin component before loading the Heart scene; DontDestroyOnLoad
    /// keeps that object alive across scene loads.
    /// </summary>
    public void Escape()
    {
        didWin.GetComponent<didWin>().runVid = false;      
        // The menu button shows only while paused, so time runs again before the menu loads.
        Time.timeScale = 1;
        SceneManager.LoadScene("Heart");
    }

    /// <summary>
    /// The lines are chosen by the active scene's name; in any other scene only the 2 second wait
    /// and the turn happen before the handover.
    /// </summary>
    IEnumerator Script()
    {
        yield return new WaitForSeconds(2f);
        // Turns the player half around on the vertical axis before the lines begin.
        player.transform.Rotate(new Vector3(0, 180, 0));
        if (SceneManager.GetActiveScene().name == "Intestine")
        {
            txtCtrl.CmdSay("Okay team, we've made it to the Intestine. This time, we've got the upper hand, since the Pathogens haven't infected the objectives.");

            yield return new WaitForSeconds(17 / speed);

            txtCtrl.CmdSay("Let's keep it that way, Cell Team 6. GO, GO, GO!");
            yield return new WaitForSeconds(6.5f / speed);
        }
        else if (SceneManager.GetActiveScene().name == "Lungs")
        {
            txtCtrl.CmdSay("Alright, Cell Team 6, we have reached the disturbance in the lungs. A group of Pathogens are trying to infect the Alveoli.");

            yield return new WaitForSeconds(15 / speed);

            txtCtrl.CmdSay("The Alveoli are air sacs that move oxygen from the lungs into the bloodstream, where it is brought to the organs and muscles that need it.");

            yield return new WaitForSeconds(16 / speed);

            txtCtrl.CmdSay("In order to protect our host, we must rid this place of the infectious Bacteria, and restore health to the Alveoli. LET'S MOVE OUT!");

            yield return new WaitForSeconds(13.5f / speed);
        }

        player.GetComponent<Animator>().runtimeAnimatorController = null;
        player.GetComponent<PlayerMove>().enabled = true;
        player.GetComponent<PlayerMove>().canShoot = true;

        gameObject.GetComponent<Leader>().enableTimer();

        foreach (GameObject ai in immuneAI)
        {
            if (ai.GetComponent<SingleplayerAI>() != null)
            {
                ai.GetComponent<SingleplayerAI>().enabled = true;
                print("Enabled " + ai.name);
            }
        }

        foreach (GameObject ai in pathAI)
        {
            print("Enabled " + ai.name);
            ai.GetComponent<SingleplayerAI>().enabled = true;
        }
    }
}

/*
 * Plays a timed opening cutscene. On start it finds the GameManager's TextController and the
 * Player, then a coroutine speaks lines through CmdSay at fixed delays and swaps the player's and
 * robot's animator controllers. At the end it hands control to the player by clearing the
 * animator, moving them into place and enabling CharacterController and PlayerMove. The class
 * derives from TextController but speaks through the GameManager's instance. GoToLungs loads the
 * Lungs scene when asked.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class DocBotBehaviour : TextController {

    private GameObject DocBot;
    private GameObject player;
    private TextController txtCtrl;

    [SerializeField]
    private RuntimeAnimatorController playAnim;
    [SerializeField]
    private RuntimeAnimatorController robotAnim;
    [SerializeField]
    private RuntimeAnimatorController doorAnim;

    //Starts coroutine on start of script.
    void Start()
    {
        DocBot = this.gameObject;
        txtCtrl = GameObject.Find("GameManager").GetComponent<TextController>();
        player = GameObject.Find("Player");
        StartCoroutine(Script());
    }

    //Says stuff at certain points.
    IEnumerator Script()
    {
        //Waits 5 seconds before saying dialog.
        yield return new WaitForSeconds(5.0f);
        txtCtrl.CmdSay("I am registering increased neural activity in patient LUC45. Patient is awake.");

        //Waits 10 seconds and starts waking up.
        yield return new WaitForSeconds(10.0f);
        // Assigning this controller starts the player's wake-up animation, and the one-second wait
        // that follows lets it finish before the introduction.
        player.GetComponent<Animator>().runtimeAnimatorController = playAnim;

        //waits till finished standing up and starts intro
        yield return new WaitForSeconds(1.0f);
        txtCtrl.CmdSay("I am DocBot 5HR37, programmed to aid in your recovery.");
        yield return new WaitForSeconds(7.0f);
        txtCtrl.CmdSay("I am sensing confusion. Allow me to explain.");
        txtCtrl.StartCoroutine(Say("big boyo"));
        yield return new WaitForSeconds(7.0f);
        txtCtrl.CmdSay("You have a Level 1 infection. Previously, antibiotics would be prescribed immediately, but due to updated protocol and public awareness to the overuse of antibiotics,");
        yield return new WaitForSeconds(17.0f);
        txtCtrl.CmdSay("we have decided to let your immune system take care of it. This exposure to weak pathogens will also benefit the strength of your immune system.");
        yield return new WaitForSeconds(18.0f);
        txtCtrl.CmdSay("I am needed in Patient M1K431's room. Stay seated and do not attempt to access the MedPC. It contains medical info on our patients and possible treatments.");
        yield return new WaitForSeconds(17.0f);
        DocBot.GetComponent<Animator>().runtimeAnimatorController = robotAnim;
        yield return new WaitForSeconds(3.0f);


        //Enables Player controls and sets them in proper position
        player.GetComponent<Animator>().runtimeAnimatorController = null;
        // This point is reached about 85 seconds after Start (5+10+1+7+7+17+18+17+3). The
        // GameManager's audio drops to 0.1 as play begins.
        GameObject.Find("GameManager").GetComponent<AudioSource>().volume = 0.1f;
        // The animator is cleared before this, and the CharacterController is enabled only
        // afterwards, so neither one overrides the fixed starting position.
        player.transform.position = new Vector3(18.7f, 5.8f, -8.1f);
        player.GetComponent<CharacterController>().enabled = true;
        player.GetComponent<PlayerMove>().enabled = true;
    }

    public void GoToLungs()
    {
        // The scene is loaded by name, so Lungs must be in the build's scene list.
        SceneManager.LoadScene("Lungs");
    }
}

/*
 * Runs the lungs briefing. On start it collects the Objective, Immunity and Pathogen tagged
 * objects and the Player. A coroutine then turns the player around and speaks five lines through
 * the GameManager's TextController at fixed delays. Afterwards it clears the player's animator,
 * enables movement and shooting, and switches on the SingleplayerAI of each collected AI.
 * Meanwhile Update checks every frame whether the first four objectives are at a health of exactly
 * 100 and logs when they are.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class HeartBehaviour : MonoBehaviour
{

    private GameObject player;
    private TextController txtCtrl;

    private GameObject[] objectives;
    private GameObject[] immuneAI;
    private GameObject[] pathAI;
    // Use this for initialization
    void Start()
    {
        txtCtrl = GameObject.Find("GameManager").GetComponent<TextController>();
        // The tag arrays are filled once here, so objects tagged later are neither checked nor
        // enabled.
        objectives = GameObject.FindGameObjectsWithTag("Objective");
        immuneAI = GameObject.FindGameObjectsWithTag("Immunity");
        pathAI = GameObject.FindGameObjectsWithTag("Pathogen");
        player = GameObject.Find("Player");
        StartCoroutine(Script());
    }

    // Update is called once per frame
    void Update()
    {
        // Indexes 0 to 3 are used directly, so at least four Objective-tagged objects with
        // SingleplayerObjective are required, and the tag search's order decides which four.
        if (objectives[0].GetComponent<SingleplayerObjective>().health == 100.0f &&
        objectives[1].GetComponent<SingleplayerObjective>().health == 100.0f &&
        objectives[2].GetComponent<SingleplayerObjective>().health == 100.0f &&
        objectives[3].GetComponent<SingleplayerObjective>().health == 100.0f)
        {
            Debug.Log("OHHHH BOI");
        }




    }

    IEnumerator Script()
    {
        yield return new WaitForSeconds(2.0f);
        player.transform.Rotate(0, 180, 0);
        txtCtrl.CmdSay("Listen up, Cell Team 6. We've got a cluster of pathogens that have infiltrated the lungs.");
        yield return new WaitForSeconds(11.0f);
        txtCtrl.CmdSay("To protect and serve our Host, we must eliminate all pathogens and reverse all damage they have done.");
        yield return new WaitForSeconds(12.0f);
        txtCtrl.CmdSay("Cell B1L27... yes, you: along with eliminating pathogens, you will be in charge of repairing the Alveoli.");
        yield return new WaitForSeconds(15.5f);
        txtCtrl.CmdSay("Alveoli are the air sacs that move oxygen from the lungs into the bloodstream, where they can reach the organs that need it. They are vital to our Host's well being.");
        yield return new WaitForSeconds(17.0f);
        txtCtrl.CmdSay("What are you waiting for? MOVE, MOVE, MOVE!");
        yield return new WaitForSeconds(5.0f);
        player.GetComponent<Animator>().runtimeAnimatorController = null;
        player.GetComponent<PlayerMove>().enabled = true;
        player.GetComponent<PlayerMove>().canShoot = true;

        // The AI starts only after the briefing, about 62.5 seconds in (2+11+12+15.5+17+5).
        foreach (GameObject immune in immuneAI)
        {
            immune.GetComponent<SingleplayerAI>().enabled = true;
        }
        foreach(GameObject path in pathAI)
        {
            path.GetComponent<SingleplayerAI>().enabled = true;
        }

    }
}

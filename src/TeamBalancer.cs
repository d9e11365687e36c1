/*
 * Runs the pre-round lobby. Each frame it counts the tagged Immunity and Pathogen objects that
 * have no PrioritiesAI component, and counts down a start timer while at least two are present.
 * When the timer runs out it starts the round. Starting moves the counted objects to their team
 * spawn points and tops each team up to four with server-spawned bots, after which the component
 * disables itself.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;

public class TeamBalancer : NetworkBehaviour
{
    GameObject[] immunes, pathogens;
    [SerializeField]
    GameObject[] immunityClasses, pathogenClasses;
	int offset;

    GameObject classAI;
    [SerializeField]
	Text timer;
    [SerializeField]
    private GameManager gameManager;
    public float startGameTimer;
    void Update () {

        immunes = GameObject.FindGameObjectsWithTag("Immunity");
		pathogens = GameObject.FindGameObjectsWithTag("Pathogen");

			// Removing from the array shifts later items down one, so i-- revisits the same index
			// instead of skipping the next object.
			for(int i = 0; i < immunes.Length; i++) {
				if (immunes [i].GetComponent<PrioritiesAI> () != null) {
					List<GameObject> im = new List<GameObject> (immunes);
					im.Remove (immunes [i]);
					immunes = im.ToArray ();
					i--;
				}
			}
			for(int i = 0; i < pathogens.Length; i++) {
				if (pathogens [i].GetComponent<PrioritiesAI> () != null) {
					List<GameObject> im = new List<GameObject> (pathogens);
					im.Remove (pathogens [i]);
					pathogens = im.ToArray ();
					i--;
				}
			}

        int totalList = immunes.Length + pathogens.Length;
        if (!gameManager.gameStarted)
        {
            // Ticks only while at least two are present; the displayed value is rounded, so 29.6
            // shows as 30.
            if (totalList >= 2 && startGameTimer > 0)
            {
                startGameTimer -= Time.deltaTime;
                timer.text = "Game starting in 00:" + startGameTimer.ToString("00");
            }
			else if(startGameTimer< 0) {
                gameManager.gameStarted = true;
                GameObject[] pathogenPoints = GameObject.FindGameObjectsWithTag("PathogenSpawnpoint");
				// One start position is fetched and shared by every Immunity object.
				Transform startPos = NetworkManager.singleton.GetStartPosition();

				for (int i = 0; i < pathogens.Length; i++) {
					// Each Pathogen object gets its own random pathogen spawn point.
					pathogens [i].transform.position = pathogenPoints [Random.Range (0, pathogenPoints.Length)].transform.position;
				}
				for (int i = 0; i < immunes.Length; i++) {
					immunes[i].transform.position = startPos.position;
				}

                
                
                
               


				// Example: 3 Immunity and 1 Pathogen give 1 Immunity bot and 3 Pathogen bots. A
				// team that already has four or more gets none, since the loop then runs zero
				// times.
				Cmd_SpawnAI ("Immunity", (4 - immunes.Length));
				Cmd_SpawnAI ("Pathogen", (4 - pathogens.Length));
				// The round has begun; a win clears gameStarted again, which must not start another.
				enabled = false;
			}
            else
            {
                // Dropping below two resets the countdown to a full 30 seconds.
                startGameTimer = 30f;

                timer.text = "Not enough players, please wait...";
            }
			
		}
    }
    /// <summary>
    /// Every bot of one call shares a single class and spawn point chosen at random. Only the
    /// server spawns them; clients get them through NetworkServer.Spawn.
    /// </summary>
    void Cmd_SpawnAI(string type, int quantity) {
        if (!isServer) {
            return;
        }
		Transform selectPoint;
		if (type == "Immunity") {
            classAI = immunityClasses[Random.Range(0, immunityClasses.Length)];
			selectPoint = NetworkManager.singleton.GetStartPosition();
        }
        else {
            classAI = pathogenClasses[Random.Range(0, pathogenClasses.Length)];
			GameObject[] temp = GameObject.FindGameObjectsWithTag ("PathogenSpawnpoint");
			selectPoint = temp[Random.Range(0, temp.Length)].transform;
        }

        for (int i = 0; i < quantity; i++)
        {
			GameObject AI = (GameObject)Instantiate(classAI, selectPoint.position, Quaternion.Euler(Vector3.zero));

            NetworkServer.Spawn(AI);
        }
    }
}

using UnityEngine;

/// <summary>
/// Each frame, returns dead cells to a random Spawnpoint. AI cells are reset by toggling their
/// active state, and the player has health restored to 100.
/// </summary>
public class LungsRespawn : MonoBehaviour
{
    //All potential spawnpoints for the cells to spawn
    public GameObject[] spawns;

    //Arrays for all the cells
    public GameObject[] immunes;
    public GameObject[] paths;

    // Use this for initialization
    void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
        // Spawnpoints and cells are searched again every frame, so objects spawned later are
        // included. The cost grows with the object count.
        spawns = GameObject.FindGameObjectsWithTag("Spawnpoint");

        immunes = GameObject.FindGameObjectsWithTag("Immunity");
        // With no Spawnpoint objects, Random.Range(0, 0) returns 0 and indexing the empty array
        // throws as soon as a cell dies.
        paths = GameObject.FindGameObjectsWithTag("Pathogen");
        //i represents each individual cell of the array
        //Checks every frame if the cell is dead
        foreach (GameObject i in immunes)
        {
            //Checks every frame if the cell is an AI or a player
            if (i.GetComponent<SingleplayerAI>() != null)
            {
                //If the cell is dead, it is moved to a different spawnpoint, else it skips the code
                if (i.GetComponent<SingleplayerAI>().health <= 0)
                {
                    //disables to reset it
                    i.gameObject.SetActive(false);

                    //Moves the cell to a different spawn point
                    i.gameObject.transform.position = spawns[Random.Range(0, spawns.Length)].transform.position;

                    //enables it again to keep it for the next time
                    i.gameObject.SetActive(true);
                }
            }
            else
            {
                //If the player is dead, moves them to a different spawnpoint
                if (i.GetComponent<PlayerMove>().health <= 0)
                {
                    //resets health in order to fight again for their cell type
                    i.gameObject.GetComponent<PlayerMove>().health = 100;

                    //Moves the cell to a different spawn point
                    i.gameObject.transform.position = spawns[Random.Range(0, spawns.Length)].transform.position;
                }
            }
        }

        //the same process for pathogens as the immunes
        foreach (GameObject i in paths)
        {
            // Assumes every Pathogen has SingleplayerAI, unlike the immune loop, which also allows
            // for the player.
            if (i.GetComponent<SingleplayerAI>().health <= 0)
            {
                i.gameObject.SetActive(false);

                i.gameObject.transform.position = spawns[Random.Range(0, spawns.Length)].transform.position;

                i.gameObject.SetActive(true);
            }
        }
    }
}

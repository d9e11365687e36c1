using UnityEngine;

/// <summary>
/// Multiplayer counterpart of LungsRespawn: immune and pathogen AI respawn at separate tag groups,
/// and players are ignored.
/// </summary>
public class MultiplayerAiRespawn : MonoBehaviour
{
    //All potential spawnpoints for the cells to spawn
    public GameObject[] immSpawns;
    public GameObject[] patSpawns;

    //Arrays for all the cells
    public GameObject[] immunes;
    public GameObject[] paths;

    // Update is called once per frame
    void Update()
    {
        // Searched every frame; an empty tag group makes indexing throw when a cell of that side
        // dies.
        immSpawns = GameObject.FindGameObjectsWithTag("Spawnpoint");
        patSpawns = GameObject.FindGameObjectsWithTag("PathogenSpawnpoint");

        immunes = GameObject.FindGameObjectsWithTag("Immunity");
        paths = GameObject.FindGameObjectsWithTag("Pathogen");

        //i represents each individual cell of the array
        //Checks every frame if the cell is dead
        foreach (GameObject i in immunes)
        {
            //Checks every frame if the cell is an AI or a player
            if (i.GetComponent<PrioritiesAI>() != null)
            {
                //If the cell is dead, it is moved to a different spawnpoint, else it skips the code
                if (i.GetComponent<PrioritiesAI>().health <= 0)
                {
                    //disables to reset it
                    i.SetActive(false);

                    //Moves the cell to a different spawn point depending on its player type
                    i.transform.position = immSpawns[Random.Range(0, immSpawns.Length)].transform.position;

                    //Gathers the correct material for when it respawns, and applies it just to make sure it gets it
                    i.GetComponent<PrioritiesAI>().SetMaterial(i.GetComponent<PrioritiesAI>().currentMaterial);

                    //enables it again to keep it for the next time
                    i.SetActive(true);
                }
            }
        }

        //the same process for pathogens as the immunes
        foreach (GameObject i in paths)
        {
            // Skips Pathogen-tagged objects without PrioritiesAI, such as players.
            if (i.GetComponent<PrioritiesAI>() != null)
            {
                if (i.GetComponent<PrioritiesAI>().health <= 0)
                {
                    //disables to reset it
                    i.SetActive(false);

                    //Moves the cell to a different spawn point depending on its player type
                    i.transform.position = patSpawns[Random.Range(0, patSpawns.Length)].transform.position;

                    //Gathers the correct material for when it respawns, and applies it just to make sure it gets it
                    i.GetComponent<PrioritiesAI>().SetMaterial(i.GetComponent<PrioritiesAI>().currentMaterial);

                    //enables it again to keep it for the next time
                    i.SetActive(true);
                }
            }
        }
    }
}

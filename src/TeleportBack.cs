/*
 * Each frame, any team object that has fallen to a height of zero or below is moved back: Immunity
 * to the network manager's next start position, Pathogen to a random PathogenSpawnpoint.
 */
using UnityEngine;
using UnityEngine.Networking;
public class TeleportBack : MonoBehaviour {

	// Update is called once per frame
	void Update () {
		var immune = GameObject.FindGameObjectsWithTag ("Immunity");
        var pathogen =  GameObject.FindGameObjectsWithTag("Pathogen");
        GameObject[] pathogenPoints = GameObject.FindGameObjectsWithTag("PathogenSpawnpoint");

        foreach (GameObject im in immune) {
			if(im.transform.position.y <= 0) {
				Transform startPos = NetworkManager.singleton.GetStartPosition ();
				im.transform.position = startPos.position;
			}
		}
        foreach (GameObject im in pathogen)
        {
            if (im.transform.position.y <= 0)
            {
                Transform selectPoint = pathogenPoints[Random.Range(0, pathogenPoints.Length)].transform;
                im.transform.position = selectPoint.position;
            }
        }
    }
}

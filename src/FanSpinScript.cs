using UnityEngine;

public class FanSpinScript : MonoBehaviour {

    [SerializeField]
    private Transform fan;
    public float rotSpeed;
	// Update is called once per frame
	void Update () {

        // rotSpeed is in degrees per frame around the Y axis.
        fan.Rotate(new Vector3(0, rotSpeed, 0));

	}
}

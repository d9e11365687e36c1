/*
 * Swings a camera back and forth along z between about -32 and 32, from a fixed start pose.
 */
using UnityEngine;

public class PanCamera : MonoBehaviour
{
    [SerializeField] private Transform camera;
    [SerializeField] private float movement;

    void Start()
    {
        camera.position = new Vector3(45f, 10f, -10f);
        camera.eulerAngles = new Vector3 (0f, -90f, 0);
    }

    void Update()
    {
        if (camera != null) // pan the background on main menu
        {
            // At either limit the sign of movement flips before the step, so the camera turns
            // back; steps are per frame, not scaled by time.
            if (camera.position.z >= 32f)
            {
                movement = -movement;
                camera.position += new Vector3(0, 0, movement);
            }
            else if (camera.position.z <= -32f)
            {
                movement = -movement;
                camera.position += new Vector3(0, 0, movement);
            }
            else
            {
                camera.position += new Vector3(0, 0, movement);
            }
        }
    }
}

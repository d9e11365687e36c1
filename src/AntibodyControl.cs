/*
 * Flies the object forward at speed units per second and destroys it on its first collision.
 */
using UnityEngine;
using UnityEngine.Networking;

public class AntibodyControl : MonoBehaviour
{
    public float speed;

    #region Unity Functions

    void Update()
    {
        transform.Translate(Vector3.forward * Time.deltaTime * speed);
    }

    void OnCollisionEnter()
    {
        Destroy(gameObject);
    }

    #endregion

}

/*
 * On a networked player, copies that are not the local player have the listed components disabled.
 * The local player instead hides the scene's main camera, and OnDisable shows that camera again.
 */
using UnityEngine;
using UnityEngine.Networking;

	public class PlayerSetup : NetworkBehaviour
	{

	    void Start()
	    {
	        if (!isLocalPlayer)
	        {
	            for (int i = 0; i < componentsToDisable.Length; i++)
	            {
	                componentsToDisable[i].enabled = false;
	            }
	        }
	        else
	        {
	            sceneCamera = Camera.main;
	            if (sceneCamera != null)
	            {
	                sceneCamera.gameObject.SetActive(false);
	            }
	        }
	    }

	    void OnDisable()
	    {
	        if (sceneCamera != null)
	        {
	            sceneCamera.gameObject.SetActive(true);
	        }
	    }
	    [SerializeField]
	    Behaviour[] componentsToDisable;

	    Camera sceneCamera;
	}

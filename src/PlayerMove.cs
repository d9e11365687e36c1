/*
 * Runs a first-person player on its own: Update reads the fire button and Shoot raycasts up to 100
 * units, damaging a "Pathogen" through DealDamage or an "Objective" directly. FixedUpdate turns
 * and moves the player through the CharacterController, updates the health readout, and raycasts 2
 * units ahead to start a one-time dialogue for the door or the computer. canMove is the shared
 * gate: the interaction code sets it false before starting a dialogue coroutine, and DoorAction
 * sets it true again when it ends. Once compDone is set, the scroll wheel changes the player's
 * height instead.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class PlayerMove : MonoBehaviour {
    public float movementSpeed = 5.0f;
    public float mouseSensitivity;
    public float upDownRange = 90.0f;
    public Canvas compScreen;
    public Text healthTxt;

    private float verticalRotation = 0;

    TextController txtCtrl;

    public bool doorDone;
    public bool compDone;
    public bool lungDone;
    public bool heartDone;

    public bool canMove = true;
    public bool canShoot;
    public GameObject antibody;

    public float health;
    [SerializeField]
    public Text healthInfo;

    [SerializeField]
    private AudioClip shootSound;

    public float knockbackForce = 250;

    void Start () {
        health = 100;
        // Start needs a scene object named "GameManager" that carries a TextController, since the
        // dialogue coroutines speak through its CmdSay.
        txtCtrl = GameObject.Find("GameManager").GetComponent<TextController>();
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
        // Sensitivity comes from the PlayerPrefs key "Sensitivity", or 3 when that key is unset.
        mouseSensitivity = PlayerPrefs.GetFloat ("Sensitivity", 3f);
    }

    void Update () {
        // GetButtonDown holds for one frame, so it is read here and not in FixedUpdate, which can
        // run no or several times in a frame.
        if (canMove == true && Input.GetButtonDown("Fire1") == true && canShoot == true) {
            Shoot ();
        }
    }

    void FixedUpdate  () {
        /* Zoom for EGG */
        if (compDone == true) {
            // The wheel input is halved and added to the current height, then clamped. For
            // example, an axis of 0.4 at height 1.0 gives 1.2, while 1.6 would be held at 1.4.
            float scroll = (Input.GetAxis("Mouse ScrollWheel")/2f) + this.transform.position.y;
            scroll = Mathf.Clamp (scroll, 0.7f, 1.4f);
            Debug.Log (scroll);
            transform.position = new Vector3 (transform.position.x, scroll, transform.position.z);
        }


        // Everything below, including interaction and the health readout, is skipped while
        // canMove is false, so dialogue coroutines freeze the player until they set it back.
        if (canMove == true) {
            /* Rotation and movement */
            //Player rotation
            float rotLeftRight = Input.GetAxis("Mouse X") * mouseSensitivity;
            transform.Rotate (0, rotLeftRight, 0);

            //Camera rotation
            verticalRotation -= Input.GetAxis("Mouse Y") * mouseSensitivity;
            // Pitch builds up across frames and is clamped to plus or minus upDownRange, which is
            // 90 by default, so the camera cannot roll over. Pitch goes only on the camera and yaw
            // on the body, so movement follows yaw alone.
            verticalRotation = Mathf.Clamp (verticalRotation, -upDownRange, upDownRange);
            Camera.main.transform.localRotation = Quaternion.Euler (verticalRotation, 0, 0);

            //Get player movement
            float forwardSpeed = Input.GetAxis("Vertical") * movementSpeed;
            float sideSpeed = Input.GetAxis("Horizontal") * movementSpeed;

            //Get velocity vector
            Vector3 speed = new Vector3(sideSpeed, 0, forwardSpeed);

            //Transfer noclip to world space
            speed = transform.rotation * speed * Time.deltaTime;

            //Make vector usable in character controller
            CharacterController cc = GetComponent<CharacterController>();

            //Move character
            cc.Move(speed);

            /* Raycast */
            Ray ray = new Ray(Camera.main.transform.position, Camera.main.transform.forward);

            RaycastHit hit;
            // The 2-unit range means a dialogue starts only when the player is close and looking
            // at the object. Setting canMove false first stops this block from running again, so
            // each coroutine is started once.
            if (Physics.Raycast (ray, out hit, 2f)) {
                GameObject target = hit.collider.gameObject;

                /* First-Time Dialog */
                if (target.name == "Door" && doorDone == false) {
                    canMove = false;
                    StartCoroutine (DoorAction ());
                }
                if (target.name == "Computer" && compDone == false) {
                    canMove = false;
                    StartCoroutine (CompAction ());
                }
            }
            ShowHealth();
        }
    }

        /// <summary>
        /// A second camera ray of 100 units names the target's tag or name and its health. Tagged
        /// targets need a SingleplayerAI or a SingleplayerObjective component. Both labels change
        /// only when the ray hits something, so a miss leaves the old text in place.
        /// </summary>
        void ShowHealth(){
            Ray raytroy = new Ray(Camera.main.transform.position, Camera.main.transform.forward);
            RaycastHit hitinfo;
            if (Physics.Raycast(raytroy,  out hitinfo, 100f)) {
                GameObject target = hitinfo.collider.gameObject;
                if (target.tag == "Pathogen" || target.tag == "Immunity"){
                    healthInfo.text = target.tag + " with " + target.GetComponent<SingleplayerAI>().health.ToString() + " health";
                }
                else if (target.tag == "Objective"){
                    healthInfo.text = target.gameObject.name + " with " + target.GetComponent<SingleplayerObjective>().health.ToString() + " health";
                }
                else{
                    healthInfo.text = "";
                }
                healthTxt.text = "Current Health: " + health.ToString();
            }
        }

        void Shoot(){
            Ray ray = new Ray (Camera.main.transform.position, Camera.main.transform.forward);

            RaycastHit hit;
            if (Physics.Raycast (ray, out hit, 100f)){
                GameObject target = hit.collider.gameObject;
                // Pathogens take 5 damage through the coroutine, which adds a delayed knockback.
                // Objectives get Shot(5, true) at once.
                if (target.tag == "Pathogen"){
                    StartCoroutine(DealDamage(target, 5));
                }
                if (target.tag == "Objective"){
                    target.gameObject.GetComponent<SingleplayerObjective> ().Shot (5, true);
                }
            }
            // The sound and the antibody effect play even when the ray misses. The effect spawns 1
            // unit in front of the camera and is destroyed after 2 seconds.
            GetComponent<AudioSource>().Play();
            GameObject tempAnti = (GameObject)Instantiate(
                antibody,
                Camera.main.transform.position + Camera.main.transform.forward,
                Camera.main.transform.rotation
            );
            Destroy(tempAnti, 2);
        }

        /// <summary>
        /// Damage is subtracted and the target is told who attacked it before the 0.25 second wait,
        /// so the check afterwards sees the reduced health. For example, 5 health minus 5 leaves 0,
        /// which is under 1, so the death is logged and no knockback is applied. Otherwise the
        /// target's Rigidbody is pushed away from the camera with knockbackForce.
        /// </summary>
        public IEnumerator DealDamage(GameObject target, int amount){
            if (target.GetComponent<SingleplayerAI>() != null){
                target.GetComponent<SingleplayerAI>().health -= amount;
                target.GetComponent<SingleplayerAI>().attacked(this.gameObject);
                yield return new WaitForSeconds(0.25f);

                if (target.GetComponent<SingleplayerAI>().health < 1){
                    Debug.Log(target.GetComponent<SingleplayerAI>().username + " is dead!");
                }
                else{
                    Vector3 direction = (target.transform.position - Camera.main.transform.position).normalized;
                    target.GetComponent<Rigidbody>().AddForce (direction * knockbackForce);
                }
            }
        }
        /* Start Dialog Trees */

        IEnumerator DoorAction(){
            txtCtrl.CmdSay("The DocBot told me not to leave this room, but...");
            yield return new WaitForSeconds(10);
            txtCtrl.CmdSay("Shoot, it's locked.");
            yield return new WaitForSeconds(5);
            // The two lines take 15 seconds in all before the door is marked done and the player
            // can move again.
            doorDone = true;
            canMove = true;
        }


        IEnumerator CompAction(){
            txtCtrl.CmdSay("I can't believe they still use these ancient computers when they have DocBots in the hospital.");
            yield return new WaitForSeconds(10);
            txtCtrl.CmdSay("Hold on, maybe there could be some information on how to treat my infection a little quicker...");
            yield return new WaitForSeconds(13);
            // After 23 seconds the player is placed at a fixed pose facing the computer, with the
            // camera level and the cursor freed for the screen. canMove stays false here, so only
            // the scroll zoom in FixedUpdate still responds.
            compDone = true;
            compScreen.enabled = true;
            transform.position = new Vector3 (-2.77f, 1.06f, -3.16f);
			transform.rotation = Quaternion.Euler (0, -90f, 0);
			Camera.main.transform.localRotation = Quaternion.Euler (0, 0, 0);
			Cursor.lockState = CursorLockMode.None;
			Cursor.visible = true;
        }

        IEnumerator LungAction(){
            txtCtrl.CmdSay("Hey look, it");
            yield return new WaitForSeconds(10);
            txtCtrl.CmdSay("Hold on, maybe there could be some information on how to treat my infection a little quicker...");
            yield return new WaitForSeconds(13);
        }

        IEnumerator HeartAction(){
            yield return new WaitForSeconds(1);
        }
    }

/*
 * Drives a networked player. Other code feeds it input through Move, Rotate, RotateCamera and
 * ApplyThruster, which only store vectors that FixedUpdate applies to the Rigidbody each physics
 * step. Update polls the fire and right mouse buttons once the GameManager reports the game
 * started, and calls server Commands. These raycast from the camera, then damage an opposing-tag
 * player or AI through the DealDamage coroutine or change an objective's health. Respawns and
 * antibody effects go from server to clients through ClientRpc calls, while health and username
 * are SyncVars. Start looks up the HUD texts, canvases and GameManager by scene object name, and
 * later methods rely on those references.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

/// <summary>
/// Guarantees the Rigidbody that Start caches in rb, so the movement code never finds it missing.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class PlayerMotor : NetworkBehaviour {


    public Camera cam;
    private GameManager gameManager;

    private Rigidbody rb;

    /// <summary>
    /// Public and read each physics step, where the camera is turned by its negation.
    /// </summary>
    public Vector3 cameraRotation = Vector3.zero;
    private Vector3 velocity = Vector3.zero;
    private Vector3 rotation = Vector3.zero;
    private Vector3 thrusterForce = Vector3.zero;

    /// <summary>
    /// Ray length for shooting and for the health readout; melee uses a fixed reach of 2 units
    /// instead.
    /// </summary>
    [SerializeField]
    private float range = 100f;
    /// <summary>
    /// Counts down by elapsed seconds every frame in Update.
    /// </summary>
    public float spawnTime;
    public int meleeDamage;
    public int damage;
    public int objMeleeDamage;
    public int objDamage;
    [SerializeField]
    private float knockbackForce = 250f;

    [SerializeField]
    private GameObject antibody;
    [SerializeField]
    private float bulletImpulse;

    /// <summary>
    /// Synced from server to clients; DealDamage and Cmd_Respawn treat any value below 1 as dead.
    /// </summary>
    [SyncVar]
    public float health;
    [SyncVar]
    public bool shouldDisconnect;
    /// <summary>
    /// Value that health is reset to on respawn.
    /// </summary>
    public float maxHealth;
    [SyncVar]
    public string username;

    [SerializeField]
    private GameObject immunityPrefab;
    [SerializeField]
    private GameObject pathogenPrefab;

    [SerializeField]
    private AudioClip shootSound;

    private Canvas playerHUD;
    private Canvas mainMenu;
    private Canvas gameMenu;
    private Text healthInfo;
    private Text playerHealth;
    private Color red;

    /// <summary>
    /// Filled from GetMaterial in Start; player targets are restored to defaultMaterial's colour
    /// instead after a hit flash.
    /// </summary>
    public Color currentMaterial;
    public Material defaultMaterial;

    void Start() {
        rb = GetComponent<Rigidbody>();
        healthInfo = GameObject.Find("Health Info").GetComponent<Text>();
        playerHealth = GameObject.Find("Player Health").GetComponent<Text>();
        playerHUD = GameObject.Find("PlayerHUD").GetComponent<Canvas>();
        mainMenu = GameObject.Find("Main Menu").GetComponent<Canvas>();
        gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
        gameMenu = GameObject.Find("Game Menu").GetComponent<Canvas>();
        currentMaterial = GetMaterial();
        red = Color.red;
        playerHUD.enabled = true;
        mainMenu.enabled = false;
        // Registers the HUD as the MenuManager's current menu, matching the canvases just enabled.
        GameObject.Find("NetworkManager").GetComponent<MenuManager>().curMenu = playerHUD;
        
    }

    /// <summary>
    /// Velocity is in units per second and persists until replaced: (0,0,5) at a 0.02 s step moves
    /// the body 0.1 units per step.
    /// </summary>
    public void Move(Vector3 _velocity) {

        velocity = _velocity;

    }

    /// <summary>
    /// Unity's legacy networking calls this message on disconnect; it only logs which side lost the
    /// link and why.
    /// </summary>
    private void OnDisconnectedFromServer(NetworkDisconnection info) {
        if (Network.isServer) {
            Debug.Log("Local server connection disconnected");
        } else {
            if (info == NetworkDisconnection.LostConnection) {
                Debug.Log("Lost connection to the server");
            } else {
                Debug.Log("Successfully diconnected from the server");
            }
        }
    }

    /// <summary>
    /// Movement runs before rotation within each physics step.
    /// </summary>
    void FixedUpdate() {

        PerformMovement();
        PerformRotation();
        Mathf.Clamp(cameraRotation.y, 90f, -90f);
        
    }

    void PerformMovement() {
        if (velocity != Vector3.zero) {
            rb.MovePosition(rb.position + velocity * Time.fixedDeltaTime);
        }

        if (thrusterForce != Vector3.zero) {
            rb.AddForce(thrusterForce * Time.fixedDeltaTime, ForceMode.Acceleration);
        }
    }

    public void Rotate(Vector3 _rotation) {

        rotation = _rotation;

    }

    void PerformRotation() {

        // The stored Euler angles are a per-step increment composed onto the current rotation, so
        // (0,2,0) at 50 steps per second turns 100 degrees per second while held.
        if (rotation != Vector3.zero) {
            rb.MoveRotation(rb.rotation * Quaternion.Euler(rotation));
            
        }

        // The null check lets the motor run on objects with no camera assigned.
        if (cam != null) {
            
            cam.transform.Rotate(-cameraRotation);
            
        }

    }

    void Update() {
        spawnTime -= Time.deltaTime;

        // Both attack inputs are ignored until the GameManager flags the match as started.
        if (Input.GetButtonDown("Fire1") && gameManager.gameStarted) {
            Cmd_Shoot();
        }

        if (Input.GetMouseButtonDown(1) && gameManager.gameStarted) {
            Cmd_Melee();
        }

        // Looked up by name every frame; with no match info the HUD and game menu are hidden and
        // the main menu shown.
        if (GameObject.Find("NetworkManager").GetComponent<NetManagerCustom>().matchInfo == null) {
            playerHUD.enabled = false;
            gameMenu.enabled = false;
            mainMenu.enabled = true;
        }
        ShowHealth();
    }

    public void RotateCamera(Vector3 _cameraRotation) {

        cameraRotation = _cameraRotation;

    }

    public void ApplyThruster(Vector3 _thrusterForce) {
        thrusterForce = _thrusterForce;
    }

    /// <summary>
    /// Picks the branch by whether the target has PrioritiesAI, otherwise assuming a PlayerMotor.
    /// It flashes the target red for 0.25 s and checks death only after that wait. Survivors are
    /// pushed along the line from the attacker's camera to the target, scaled by knockbackForce
    /// (250 by default).
    /// </summary>
    public IEnumerator DealDamage(GameObject target, int amount) {
        if (target.GetComponent<PrioritiesAI>() != null) {
            target.GetComponent<PrioritiesAI>().health -= amount;
            target.GetComponent<PrioritiesAI>().attacked(gameObject);
            target.GetComponent<PrioritiesAI>().SetMaterial(red);
            yield return new WaitForSeconds(0.25f);
            target.GetComponent<PrioritiesAI>().SetMaterial(target.GetComponent<PrioritiesAI>().currentMaterial);
            if (target.GetComponent<PrioritiesAI>().health < 1) {
                // A dead AI is only reported to the kill feed; it is not repositioned here.
                Killfeed.inst.CmdServer_SendKillFeed(username, string.Empty, target.GetComponent<PrioritiesAI>().username);
                Debug.Log(target.GetComponent<PrioritiesAI>().username + " is dead!");
            } else {
                Vector3 knockback = (target.transform.position - cam.transform.position).normalized;
                target.GetComponent<Rigidbody>().AddForce(knockback * knockbackForce);
            }
        } else {
            target.GetComponent<PlayerMotor>().health -= amount;
            target.GetComponent<PlayerMotor>().SetMaterial(red);
            yield return new WaitForSeconds(0.25f);
            target.GetComponent<PlayerMotor>().SetMaterial(target.GetComponent<PlayerMotor>().defaultMaterial.color);
            if (target.GetComponent<PlayerMotor>().health < 1) {
                // A client routes the respawn through the server Command, while the server calls
                // the Rpc directly.
                if (!isServer) {
                    Cmd_Respawn(target, 5f);
                } else {
                    Rpc_Respawn(target, 5f);
                }
            } else {
                Vector3 knockback = (target.transform.position - cam.transform.position).normalized;
                target.GetComponent<Rigidbody>().AddForce(knockback * knockbackForce);
            }
        }
    }

    [Command]
    public void Cmd_Respawn(GameObject target, float duration) {
        // Re-checks on the server: a missing target or one without PlayerMotor is ignored, and so
        // is a living one, so health 0.5 proceeds but 1 returns.
        if (target == null) {
            return;
        }
        PlayerMotor targetMotor = target.GetComponent<PlayerMotor>();
        if (targetMotor == null || targetMotor.health >= 1) {
            return;
        }
        Rpc_Respawn(target, duration);
    }

    [ClientRpc]
    public void Rpc_Respawn(GameObject target, float duration) {
        Respawn(target, duration);
    }

    /// <summary>
    /// Runs on every client through Rpc_Respawn.
    /// </summary>
    void Respawn(GameObject target, float duration) {
        if (!isServer) {
            GameObject.Find("GameManager").GetComponent<Killfeed>().CmdServer_SendKillFeed(username, string.Empty, target.GetComponent<PlayerMotor>().username);
        } else {
            GameObject.Find("GameManager").GetComponent<Killfeed>().RpcClient_SendKillFeed(username, string.Empty, target.GetComponent<PlayerMotor>().username);
        }
        Transform spawnPoints = NetworkManager.singleton.GetStartPosition();
        GameObject[] pathogenSpawns = GameObject.FindGameObjectsWithTag("PathogenSpawnpoint");
        // Immunity-tagged players go to the NetworkManager start position; others go to a random
        // PathogenSpawnpoint, where the integer Random.Range excludes its max so indices stay 0 to
        // Length-1.
        if (target.tag == "Immunity") {
            target.transform.position = spawnPoints.position;
        } else {
            target.transform.position = pathogenSpawns[Random.Range(0, pathogenSpawns.Length)].transform.position;
        }
        // Deactivating and reactivating runs the object's OnDisable and OnEnable handlers.
        target.SetActive(false);
        target.SetActive(true);
        target.GetComponent<PlayerMotor>().health = target.GetComponent<PlayerMotor>().maxHealth;
    }

    /// <summary>
    /// Runs on the server with a fixed 2-unit reach from the camera.
    /// </summary>
    [Command]
    public void Cmd_Melee() {

        Ray ray = new Ray(cam.transform.position, cam.transform.forward);
        RaycastHit _hit;
        if (Physics.Raycast(ray, out _hit, 2f)) {
            GameObject target = _hit.collider.gameObject;

            Debug.Log("Meleed GameObject: " + target);

            if (target.tag == "Pathogen" || target.tag == "Immunity") {
                // Same-tag targets are skipped, so teammates take no damage.
                if (tag != target.tag) {
                    StartCoroutine(DealDamage(target, meleeDamage));
                }
            }

            if (target.tag == "Objective") {
                // Pathogens lower an objective's health and Immunity raises it, but a hit that
                // would pass 0 or maxHealth is dropped, not clamped: health 5 with objMeleeDamage
                // 10 stays 5.
                if(tag == "Pathogen") {
                    if(target.GetComponent<ObjectiveBehavior>().health - objMeleeDamage >= 0) {
                        target.GetComponent<ObjectiveBehavior>().health -= objMeleeDamage;
                    }
                } else if(tag == "Immunity") {
                    if(target.GetComponent<ObjectiveBehavior>().health + objMeleeDamage <= target.GetComponent<ObjectiveBehavior>().maxHealth) {
                        target.GetComponent<ObjectiveBehavior>().health += objMeleeDamage;
                    }
                }
            }

        }

    }

    /// <summary>
    /// Ranged version of Cmd_Melee, but objectives take damage through ObjectiveBehavior.Shot,
    /// passing true when the shooter is Immunity.
    /// </summary>
    [Command]
    public void Cmd_Shoot() {
        Ray ray = new Ray(cam.transform.position, cam.transform.forward);
        RaycastHit _hit;
        if (Physics.Raycast(ray, out _hit, range)) {

            GameObject target = _hit.collider.gameObject;

            if (target.tag == "Pathogen" || target.tag == "Immunity") {
                if (tag != target.tag) {
                    StartCoroutine(DealDamage(target, damage));
                }
            }

            if (target.tag == "Objective") {
                if (tag == "Pathogen") {
                    target.gameObject.GetComponent<ObjectiveBehavior>().Shot(objDamage, false);
                } else if (tag == "Immunity") {
                    target.gameObject.GetComponent<ObjectiveBehavior>().Shot(objDamage, true);
                }
            }

        }

        // The sound plays whether or not the ray hit anything.
        GetComponent<AudioSource>().Play();

        
        // On the server isServer is true, so the Rpc is sent directly without a round trip through
        // Cmd_SpawnAntibody.
        if (isServer) {
            Rpc_SpawnAntibody();
        } else {
            Cmd_SpawnAntibody();
        }

    }

    [Command]
    public void Cmd_SpawnAntibody() {
        Rpc_SpawnAntibody();
    }

    [ClientRpc]
    public void Rpc_SpawnAntibody() {
        // Each client creates its own local copy one unit in front of the camera and destroys it
        // after 2 seconds; it is not a network-spawned object.
        GameObject cloneAntibody = (GameObject)Instantiate(antibody, cam.transform.position + cam.transform.forward, cam.transform.rotation);
        Destroy(cloneAntibody, 2f);
    }

    /// <summary>
    /// Called every frame from Update. If the ray hits nothing, healthInfo keeps its previous text;
    /// untagged hits clear it.
    /// </summary>
    public void ShowHealth() {
        Ray ray = new Ray(cam.transform.position, cam.transform.forward);
        RaycastHit _hit;
        if (Physics.Raycast(ray, out _hit, range)) {

            GameObject target = _hit.collider.gameObject;

            if (target.tag == "Pathogen" || target.tag == "Immunity") {
                if (target.GetComponent<PrioritiesAI>() != null) {
                    healthInfo.text = target.GetComponent<PrioritiesAI>().username + " (AI " + target.tag + ") with " + target.GetComponent<PrioritiesAI>().health.ToString() + " health";
                } else {
                    healthInfo.text = target.GetComponent<PlayerMotor>().username + " (" + target.tag + ") with " + target.GetComponent<PlayerMotor>().health.ToString() + " health";
                }
            } else if (target.tag == "Objective") {
                healthInfo.text = target.gameObject.name + " with " + target.GetComponent<ObjectiveBehavior>().health.ToString() + " health";
            } else {
                healthInfo.text = string.Empty;
            }

        }
        playerHealth.text = "Current Health: " + health.ToString();
    }

    //Get the material color of the player
    public Color GetMaterial() {
        // Only the object itself and its direct children are searched, and the first child with a
        // Renderer wins.
        if (GetComponent<Renderer>() != null) {
            return GetComponent<Renderer>().material.color;
        } else {
            foreach (Transform child in transform) {
                if (child.GetComponent<Renderer>() != null) {
                    return child.GetComponent<Renderer>().material.color;
                }
            }
        }
        // Falls back to red when no renderer is found.
        return Color.red;
    }

    //Set the material color of the player
    public void SetMaterial(Color color) {
        // Unlike GetMaterial, every direct child with a Renderer is recoloured, not just the
        // first.
        if (GetComponent<Renderer>() != null) {
            GetComponent<Renderer>().material.color = color;
        } else {
            foreach (Transform child in transform) {
                if (child.GetComponent<Renderer>() != null) {
                    child.GetComponent<Renderer>().material.color = color;
                }
            }
        }
    }

    /// <summary>
    /// The setter goes through SetSyncVar so the change is marked dirty and sent to clients.
    /// </summary>
    public bool NetworkshouldDisconnect {
        get {
            return shouldDisconnect;
        }
        set {
            // Dirty bit 2 is the second SyncVar, after health.
            SetSyncVar(value, ref shouldDisconnect, 2u);
        }
    }

    /// <summary>
    /// Assigning through this property, not the field, is what marks username for syncing.
    /// </summary>
    public string Networkusername {
        get {
            return username;
        }
        set {
            // Dirty bit 4 is the third SyncVar.
            SetSyncVar(value, ref username, 4u);
        }
    }
}

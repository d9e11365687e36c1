/*
 * Reads keyboard and mouse input each frame and turns it into movement, body yaw, camera pitch and
 * thrust requests for the PlayerMotor on the same object. Start caches scene UI objects by name
 * and the saved sensitivity. Update then keeps the cursor in step with the game menu canvas,
 * toggles that canvas on Escape, and feeds the motor.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

[RequireComponent(typeof(PlayerMotor))]
public class PlayerController : MonoBehaviour
{
    private float xRotation;
    [SerializeField]
    private float mouseSensitivity;
    private GameObject networkManager;
    private Button disconnect;
    private Canvas playerHUD;
    private PlayerMotor motor;
    private Canvas gameMenu;
    private Canvas mainMenu;
    private Text chatline;
    private InputField input;
    private Button sendMsg;
    public bool menuOpen;
    public bool chatOpen;

    [SerializeField]
    private float speed = 5f;
    [SerializeField]
    private float thrusterForce = 1000f;

    void Start ()
    {
        motor = GetComponent<PlayerMotor>();
        // GameObject.Find only finds active objects and returns null otherwise, so these lookups
        // throw in Start if a named UI object is missing or inactive.
        gameMenu = GameObject.Find("Game Menu").GetComponent<Canvas>();
        disconnect = GameObject.Find("Disconnect").GetComponent<Button>();
        networkManager = GameObject.Find("NetworkManager");
        chatline = GameObject.Find("Chat Text").GetComponent<Text>();
        input = GameObject.Find("Chat Input").GetComponent<InputField>();
        sendMsg = GameObject.Find("Send Message").GetComponent<Button>();
        mainMenu = GameObject.Find("Main Menu").GetComponent<Canvas>();

            Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;

        // This replaces the inspector value, falling back to 3 when no "Sensitivity" key has been
        // saved.
        mouseSensitivity = PlayerPrefs.GetFloat("Sensitivity", 3f);
    }
    void Update()
    {
        // Cursor state is applied before the Escape check, so a toggle only shows on the cursor in
        // the next frame.
        if (gameMenu.enabled == true)
        {
            menuOpen = true;
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
        }
        else
        {
            menuOpen = false;
            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Locked;
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (menuOpen == true)
            {
                gameMenu.enabled = false;
            }
            else
            {
                gameMenu.enabled = true;
            }
        }
        // Calculate movement velocity as a 3d vector
        float _xMov = Input.GetAxisRaw("Horizontal");
        float _zMov = Input.GetAxisRaw("Vertical");

        Vector3 _movHorizontal = transform.right * _xMov;
        Vector3 _movVertical = transform.forward * _zMov;

        // Final movement vector
        Vector3 _velocity = (_movHorizontal + _movVertical).normalized * speed;

        // Apply movement
        motor.Move(_velocity);

        // Calculate rotation as a 3D vector (turning around)
        float _yRot = Input.GetAxisRaw("Mouse X");

        Vector3 _rotation = new Vector3(0f, _yRot, 0f) * mouseSensitivity;

        // Apply rotation
        motor.Rotate(_rotation);

        // Calculate camera rotation as a 3D vector (turning around)
        float _xRot = Input.GetAxisRaw("Mouse Y");
        
        // Euler x comes back in 0 to 360, so looking up reads as values above 270.
        xRotation = motor.cam.transform.rotation.eulerAngles.x;

        // A pitch change is kept only if the new angle stays below 90 or above 270, otherwise
        // pitch is left as it is. For example, 300 minus 10 gives 290 and is kept, while 85 minus
        // -10 gives 95 and is dropped.
        if (xRotation - (_xRot * mouseSensitivity) < 90 || xRotation - (_xRot * mouseSensitivity) > 270)
        {
            xRotation -= _xRot * mouseSensitivity;
        }

        motor.cam.transform.localEulerAngles = new Vector3(xRotation, 0f, 0f);

        // Zero is sent whenever Jump is not held, so thrust stops as soon as the button is
        // released.
        Vector3 _thrusterVelocity = Vector3.zero;

        if (Input.GetButton("Jump"))
        {
            _thrusterVelocity = Vector3.up * thrusterForce;
        }

        motor.ApplyThruster(_thrusterVelocity);

    }
}

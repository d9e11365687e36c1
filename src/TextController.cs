using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Types a message one character per 0.07 s, pausing longer after punctuation.
/// </summary>
public class TextController : MonoBehaviour
{

    // a singleton, so this script can be referenced from anywhere
    public static TextController instance;
    // the text to be slowly "typed" out

    private string renderedMsg;

    [SerializeField]
    AudioClip textSound;
    // GUI text to display typed text

    [SerializeField]
    Text guiMessage;

    // GUI text to display background image
    [SerializeField]
    Image textBg;

    public float textSpeed;
    void Start()
    {
        instance = this;
    }
    void OnGUI()
    {
        guiMessage.text = renderedMsg;
    }

    public void CmdSay(string message)
    {
        StartCoroutine(Say(message));
    }

    void Update() {
        // Space skips the sequence for good: it destroys the text UI and disables this script.
        if (Input.GetKeyDown(KeyCode.Space)) {//end sequence
            StopAllCoroutines();
            Destroy(textBg.gameObject);
            Destroy(guiMessage.gameObject);
            GetComponent<TextController>().enabled = false;
			print ("IM ALLIVE");
        }

    }
    /// <summary>
    /// Consumes the message from the front, so the loop ends when it is empty; an empty message
    /// only shows and then hides the background.
    /// </summary>
    public IEnumerator Say(string message)
    {

        textBg.enabled = true;
        // loop thru all characters in the message. each loop will increase size of string by 1, end

        while (message.Length > 0)
        {
            // after playing audio, just pause for an instant, since it'll loop pretty fast
            GetComponent<AudioSource>().Play();
            yield return new WaitForSeconds(0.07f);

            // append the new last character of the message string onto the gui message string
            renderedMsg += message.ToCharArray()[0];


            // for punctuation symbols, add a hightened pause
            if (message.ToCharArray()[0] == '.' || message.ToCharArray()[0] == '?' || message.ToCharArray()[0] == '!')
            {
                // Sentence-ending characters add a 0.5 s pause after appearing.
                yield return new WaitForSeconds(0.5f);

            }



            // for punctuation symbols, add a hightened pause
            if (message.ToCharArray()[0] == ',' || message.ToCharArray()[0] == ':' || message.ToCharArray()[0] == ';')
            {
                yield return new WaitForSeconds(0.5f);

            }


            // this function will remove the first character of the message string, so the loop progreses forwards
            message = message.Substring(1);

        }

        // Cleared so the next Say starts from an empty string rather than appending.
        renderedMsg = string.Empty;
        textBg.enabled = false;

    }

}

/*
 * Shows and hides a scene object named Alert Box by switching its Canvas on or off, filling its
 * Title and Message child Text components when showing it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class Dialog : MonoBehaviour
{
    public void Alert(string title, string message)
    {
        // The object is looked up by name on every call, so Alert Box must be active in the scene.
        GameObject alert = GameObject.Find("Alert Box");
        alert.GetComponent<Canvas>().enabled = true;

        Transform alertTitle = alert.transform.FindChild("Title");
        alertTitle.GetComponent<Text>().text = title;

        Transform alertMessage = alert.transform.FindChild("Message");
        alertMessage.GetComponent<Text>().text = message;
    }

    public void CloseAlert()
    {
        GameObject alert = GameObject.Find("Alert Box");
        alert.GetComponent<Canvas>().enabled = false;
    }

}

using UnityEngine;

/// <summary>
/// Fades the screen to black and back by drawing a blank texture over it at the alpha the fade has
/// reached.
/// </summary>
public class Fader : MonoBehaviour
{
    /// <summary>
    /// The blank texture drawn over the screen
    /// </summary>
    [SerializeField]
    private Texture2D fadeTexture;

    /// <summary>
    /// Seconds a whole fade takes
    /// </summary>
    public float fadeTime = 0.8f;

    private float alpha;
    private int fadeDir;

    void Update()
    {
        alpha = Mathf.Clamp01(alpha + fadeDir * Time.deltaTime / fadeTime);
    }

    void OnGUI()
    {
        if (alpha > 0f)
        {
            GUI.color = new Color(0f, 0f, 0f, alpha);
            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), fadeTexture);
        }
    }

    /// <summary>
    /// Starts a fade to black (1) or back from black (-1) and returns how long it takes.
    /// </summary>
    public float BeginFade(int direction)
    {
        fadeDir = direction;
        return fadeTime;
    }
}

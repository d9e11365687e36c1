/*
 * Holds two flags; runVid becomes true when this component starts, and Video reads it to decide
 * whether to play the intro.
 */
using UnityEngine;

public class didWin : MonoBehaviour {
    public bool immWin;
    public bool runVid;
    void Start() {
        runVid = true;
    }
}

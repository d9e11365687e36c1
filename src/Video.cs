/*
 * Plays an intro movie on a textured object and then hands over to the scene camera and the main
 * menu. Start reads runVid from an object named didWin: when it is set the movie plays, otherwise
 * the menu is shown at once and this object is destroyed. Once the movie stops, whether it
 * finished or was skipped, StartGame fades out through Fader, swaps cameras and destroys this
 * object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(AudioSource))]
public class Video : MonoBehaviour {
    public MovieTexture movie;
    public MovieTexture[] movies;


    AudioSource audio;
    public GameObject other;
    public GameObject cam;
    public Camera sceneCam;
    public static Video instance;
    public Canvas mainMenu;
    private GameObject didWin;
    public bool playVid;

	void Start () {
        this.didWin = GameObject.Find("didWin");
        playVid = true;
        instance = this;
        if (this.didWin.GetComponent<didWin>().runVid)
        {
            Play();
        }
        else
        {
            movie.Pause();
            cam.SetActive(false);
            sceneCam.enabled = true;
            mainMenu.enabled = true;
            sceneCam.GetComponent<AudioSource>().enabled = true;
            Destroy(gameObject);
        }
    }

    public void Play()
    {
        // movies[1] plays when an object named NetworkManager exists, movies[0] otherwise.
        if (GameObject.Find("NetworkManager") != null)
        {
            movie = movies[1];
        }
        else {
            movie = movies[0];
        }
        audio = GetComponent<AudioSource>();
        GetComponent<Renderer>().material.mainTexture = movie;
        audio.clip = movie.audioClip;
        movie.Play();
        audio.Play();
        
    }

    void Update () {
        if(!movie.isPlaying)
        {
            StartCoroutine(StartGame());
        }

        if (Input.GetKeyDown(KeyCode.Return)||Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Mouse0))
        {
            // Skipping is ignored during the first three seconds of audio; pausing stops the
            // movie, so the next Update starts StartGame.
            if (audio.time >= 3f) {
                movie.Pause();
                audio.Pause();
            }
        }
    }


    public IEnumerator StartGame()
    {
        float fadeTime = gameObject.GetComponent<Fader>().BeginFade(1);
        yield return new WaitForSeconds(fadeTime);
        cam.SetActive(false);
        sceneCam.enabled = true;
        mainMenu.enabled = true;
        sceneCam.GetComponent<AudioSource>().enabled = true;
        Destroy(gameObject);
        fadeTime = gameObject.GetComponent<Fader>().BeginFade(-1);
        yield return new WaitForSeconds(fadeTime);
    }
}

/*
 * Starts or stops the attached audio source so it follows GameSettings.MusicOn, which it checks
 * every frame.
 */
using UnityEngine;

public class PlayMusic : MonoBehaviour
{ 
    private bool isPlaying; 
	// Use this for initialization
	void Start () {
        isPlaying = GameSettings.MusicOn;
        if (isPlaying)
        {
            audio.Play(); 
        } 
	}
	
	// Update is called once per frame
	void Update () {
        bool newPlaying = GameSettings.MusicOn; 
        // Acts only when the setting changes, so playback is not restarted every frame.
        if (isPlaying != newPlaying)
        {
            isPlaying = newPlaying;
            if (isPlaying)
            {
                audio.Play();
            }
            else
            {
                audio.Stop(); 
            }
        } 
	}
}

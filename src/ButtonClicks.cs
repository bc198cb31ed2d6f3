/*
 * Plays a press sound when the left mouse button goes down while a UI object is selected, and a
 * release sound on the next button-up.
 */
using UnityEngine;

public class ButtonClicks : MonoBehaviour {

    public UnityEngine.EventSystems.EventSystem system;
    public AudioSource source;
    public AudioClip onClick;
    public AudioClip offClick;
    /// <summary>
    /// Pairs each release with a prior press, so a release alone makes no sound.
    /// </summary>
    bool clicked;

	// Update is called once per frame
	void Update () {
	    if (Input.GetMouseButtonDown(0) && system.currentSelectedGameObject != null)
        {
            clicked = true;
            source.PlayOneShot(onClick);
        }

        if (Input.GetMouseButtonUp(0) && clicked)
        {
            clicked = false;
            source.PlayOneShot(offClick);
        }
	}
}

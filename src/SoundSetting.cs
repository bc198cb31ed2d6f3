/*
 * Disables every listed AudioSource at start when the SoundFX preference equals 1.
 */
using UnityEngine;

public class SoundSetting : MonoBehaviour {

    public AudioSource[] sources;

	// Use this for initialization
	void Start () {
        if (PlayerPrefs.GetInt("SoundFX") == 1)
        {
            foreach (AudioSource source in sources)
            {
                source.enabled = false;
            }
        }
	}
}

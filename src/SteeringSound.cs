/*
 * Plays a randomly pitched click when the absolute steering input rises past 0.03 and another when
 * it drops below 0.97, comparing it with last frame's value in last2.
 */
using UnityEngine;

public class SteeringSound : MonoBehaviour {
    public Controls rcControls;
    public AudioSource steeringSource;
    public AudioClip steeringOn;
    public AudioClip steeringOff;
    public float pitchRange;

    private float last2;

	// Update is called once per frame
	void Update () {
        if (Mathf.Abs(rcControls.axis2) > 0.03f && last2 < 0.03f)
        {
            // The pitch varies around 1 by up to pitchRange; for example, 0.1 gives 0.9 to 1.1.
            steeringSource.pitch = 1 + Random.Range(-pitchRange, pitchRange);
            steeringSource.PlayOneShot(steeringOn);
        }
        else if (Mathf.Abs(rcControls.axis2) < 0.97f && last2 > 0.97f)
        {
            steeringSource.pitch = 1 + Random.Range(-pitchRange, pitchRange);
            steeringSource.PlayOneShot(steeringOff);
        }
	    last2 = Mathf.Abs(rcControls.axis2);
	}
}

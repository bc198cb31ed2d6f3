/*
 * Drives two engine sounds each frame. source2 follows how far the wheels' spin differs from the
 * body's rotation, and source1 follows the absolute throttle axis from rcControls.
 */
using UnityEngine;

public class MotorSound : MonoBehaviour {
	public Rigidbody parent;
	public Rigidbody[] wheels;
	public AudioSource source1;
	public AudioSource source2;
	public Controls rcControls;
	public float rollingVolumeMult;
	public float rollingPitchMult;
	public float pitchMult;
	public float pitchStart;
	public float volumeMult;
	void Update () {
		float t = 0;
		foreach(Rigidbody ra in wheels){
			t += ra.angularVelocity.magnitude;
		}
		// The summed wheel spin is divided by 4. For example, four wheels at 10 rad/s with the
		// body turning at 2 rad/s give |10 − 2| = 8.
		t /= 4;
		t -= parent.angularVelocity.magnitude;
		t = Mathf.Abs(t);
		source2.volume = t * rollingVolumeMult;
		source2.pitch = t * rollingPitchMult;
		source2.pitch = Mathf.Clamp(source2.pitch, 0.5f, 1.8f);
		source1.volume = Mathf.Abs(rcControls.axis1) * volumeMult - 0.06f;
		source1.pitch = Mathf.Abs(rcControls.axis1) * pitchMult + pitchStart;
	}
}

using UnityEngine;

public class AarmRotation : MonoBehaviour {
	public Transform target;
	public float rotateRate;
	public float amplifier;

	float position;
	Vector3 startAngles;

	// Use this for initialization
	void Start () {
		position = target.localPosition.z;
		startAngles = transform.localEulerAngles;
	}
	
	// Update is called once per frame
	void Update () {
		// For example, target z moving 0.1 with amplifier 10 and rotateRate 5 adds 5 degrees on x.
		float change = (target.localPosition.z - position) * amplifier;
		transform.localEulerAngles = new Vector3(startAngles.x + rotateRate * change, startAngles.y, startAngles.z);
	}
}

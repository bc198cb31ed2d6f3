/*
 * Follows target with an offset and height. It aims halfway between the wanted point and a point
 * predicted one frame ahead, then clamps x and z to the range −500 to limit.
 */
using UnityEngine;

public class Position : MonoBehaviour {
	
	public Transform target;
	public Rigidbody targetRig;
	public Vector3 offset, multiplyer, limit;
	private Transform thisTransform;
	private Vector3 wantedPosition;
	public float height;
	bool underHeight;
	public float lerpSpeed;
	public float smoothDamp;
	Vector3 velocity=Vector3.zero, posDelta, expectedPos;
	void Start(){
		thisTransform = transform;
		
	}
	void FixedUpdate(){
	}
	void Update () {
		wantedPosition = target.position + offset + Vector3.up * height;
		Vector3 tPos = (wantedPosition + expectedPos) / 2;
		thisTransform.position = Vector3.Lerp(thisTransform.position, tPos, Time.deltaTime * lerpSpeed);
		thisTransform.position = new Vector3(Mathf.Clamp(thisTransform.position.x, -500, limit.x), thisTransform.position.y, Mathf.Clamp(thisTransform.position.z, -500, limit.z));	//clamp position
		// posDelta first holds last frame's wanted position and then the change. For example,
		// wanted moving from (0,0,0) to (1,0,0) gives expectedPos (2,0,0).
		posDelta = wantedPosition - posDelta;
		expectedPos = wantedPosition + posDelta;
		posDelta = wantedPosition;

	}
	void SetHeight()
	{
		underHeight = false;
	}
}

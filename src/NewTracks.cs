/*
 * Casts a ray backward from the wheel to find the ground and plays an impact clip on landing.
 * While grounded, it emits dust particles spaced at least particleDist apart and, in physics
 * steps, feeds skidmark segments to skidM.
 */
using UnityEngine;

public class NewTracks : MonoBehaviour {
	public Skidmarks skidM;
	public Transform pos;
	public Rigidbody rigid;
	public float width;
	public float rayLength;
	Vector3 colPoint;
	Vector3 norm;
	int track;
	public LayerMask mask;
	bool inAir = true;
	public AudioSource tireNoises;
	public AudioClip tireHit;
	public float pitchRange;
	public float volumeMult;
	public bool useParticles;
	public ParticleSystem emitter;
	Vector3 lastPart, lastPos;
	public float particleDist;
	void Start () {
	
	}

	void Update () {
		RaycastHit hit = new RaycastHit ();
		Vector3 directionOfRay = transform.parent.TransformDirection(Vector3.back);
		if(Physics.Raycast(transform.position, directionOfRay, out hit, rayLength, mask.value)){
			// Here inAir still holds the previous frame's state, so the clip plays once per
			// landing, pitched at 1 ± pitchRange.
			if(inAir){
				tireNoises.pitch = 1 + Random.Range(-pitchRange, pitchRange);
				tireNoises.PlayOneShot(tireHit);
			}
			inAir = false;
			colPoint = hit.point - (Vector3.up * 1);
			norm = hit.normal;
		}else{
			inAir = true;
		}
		if(useParticles){
			MakeParticle();
		}
	}
	void MakeParticle(){
		if(!inAir && Vector3.Distance(lastPart, transform.position) > particleDist){
			emitter.transform.position = transform.position;
			emitter.Emit(1);
			lastPart = transform.position;
		}
	}
	void FixedUpdate(){
		// Leaving the ground, or moving more than 4 units between physics steps, stores -1 instead
		// of the returned track, and that value is what the next AddSkidMark call receives.
		if(!inAir && Vector3.Distance(lastPos, pos.position) <= 4){
			track = skidM.AddSkidMark(colPoint, norm.normalized, 1, track, width);
		}else{
			track = -1;
		}
		lastPos = pos.position;
	}
}

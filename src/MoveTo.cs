/*
 * After delay seconds, eases the local position toward position each frame; at stopDelay seconds
 * only this component is destroyed, which ends the motion.
 */
using UnityEngine;

public class MoveTo : MonoBehaviour {
	public float delay, time, stopDelay;
	public Vector3 position;
	bool move = false;
	void Start () {
		Invoke("Move", delay);
		Invoke("Stop", stopDelay);
	}
	void Update () {
		if(move){
			transform.localPosition = Vector3.Lerp(transform.localPosition, position, Time.deltaTime * time);
		}
	}
	void Move(){
		move = true;
	}
	void Stop(){
		Destroy(this);
	}
}

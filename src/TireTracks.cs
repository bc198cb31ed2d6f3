/*
 * Keeps the tire trail on the ground. While in contact, the trail sits at its start local
 * position. On losing contact, it is pinned to the last contact point and disabled after one
 * second in the air. A jump of more than one unit between frames also disables it, so no long
 * streak is drawn.
 */
using UnityEngine;

public class TireTracks : MonoBehaviour {

    public TrailRenderer trail;
    private Vector3 startPos;
    private Vector3 pos, lastPos;
    private bool inAir;
    private float timer;

	// Use this for initialization
	void Start () {
        startPos = trail.transform.localPosition;
	}
    void OnCollisionEnter(Collision collider)
    {
        // Moves the trail back to its start position while it is disabled.
        trail.enabled = false;
        trail.transform.localPosition = startPos;
        trail.enabled = true;
    }
    void OnCollisionStay(Collision collider)
    {
        trail.transform.localPosition = startPos;
        trail.enabled = true;
        inAir = false;
        pos = trail.transform.position;
    }
    void OnCollisionExit(Collision collider)
    {
        pos = trail.transform.position;
        inAir = true;
        timer = Time.time;
    }
	// Update is called once per frame
	void Update () {
        if (inAir)
        {
            trail.transform.position = pos;
            if(Time.time - timer > 1)
                trail.enabled = false;
        }
        else if (Vector3.Distance(lastPos, trail.transform.position) > 1)
        {
            trail.enabled = false;
        }
        lastPos = trail.transform.position;
	}
}

/*
 * Each frame places this object ahead of the target by its horizontal velocity times distance.
 */
using UnityEngine;

public class LocalFollow : MonoBehaviour {

    public Transform target;
    public Rigidbody targetRigid;
    public float distance = 0;
	// Update is called once per frame
	void Update () {
        Vector3 forward = new Vector3(targetRigid.velocity.x, 0, targetRigid.velocity.z);
        transform.position = target.position + forward * distance;
	}
}

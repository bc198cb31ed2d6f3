/*
 * Each frame, logs the angle in degrees between the target's rotation and a stored base rotation.
 * Setting setBase takes the current rotation as the new base, copies it to baseT, and clears the
 * flag.
 */
using UnityEngine;

public class RotTester : MonoBehaviour {
    public Transform target;
    public Transform baseT;
    public float airRot;
    public bool setBase;
    Quaternion baseRot;
	// Use this for initialization
	void Start () {
        baseRot = target.rotation;
	}
	
	// Update is called once per frame
	void Update () {
        if (setBase) {
            baseRot = target.rotation;
            baseT.rotation = target.rotation;
            setBase = false;
        }
        airRot = Quaternion.Angle(baseRot, target.rotation);
        print(airRot);
	}
}

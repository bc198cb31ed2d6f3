/*
 * Puts the car back at the start with its physics frozen, then releases it. Start records each
 * wheel's local pose so ResetPositions can restore it. ResetCar makes every rigidbody kinematic,
 * zeroes all velocities, and places the car one unit above the "Finish(Clone)" object, turned to
 * its yaw, or at (0,1,0) if there is none. It also resets the body and the timer, then calls
 * UnFreeze 0.2 s later. UnFreeze stops replay recording and playback, restores the physics and
 * gives the wheels and body a small push. SetStatic only freezes the rigidbodies.
 */
using UnityEngine;

public class Restart : MonoBehaviour {
    public GameObject restartButton;
    public GameObject car;
    public Rigidbody mainRigid;
    public Rigidbody driftRigid;
    public Rigidbody[] wheels;
    public ConfigurableJoint drifter;
    Vector3[] positions;
    Vector3[] rotations;
    public Timer raceTime;
    public BodyRemoval body;

    public RecordReplay replaySystem;

	// Use this for initialization
	void Start () {
        // These arrays match wheels by index. Start must run before ResetPositions reads them.
        positions = new Vector3[wheels.Length];
        rotations = new Vector3[wheels.Length];
        for (int i = 0; i < wheels.Length; i++) {
            positions[i] = wheels[i].transform.localPosition;
            rotations[i] = wheels[i].transform.localEulerAngles;
        }
	}
	
	public void OnClick () {
        ResetCar();
	}

    void ResetCar() {
        mainRigid.isKinematic = true;
        driftRigid.isKinematic = true;
        Vector3 position = Vector3.up;
        float spin = 0;
        // With no "Finish(Clone)" in the scene, the car spawns at (0,1,0) with spin 0.
        if (GameObject.Find("Finish(Clone)")) {
            position = GameObject.Find("Finish(Clone)").transform.position + Vector3.up;
            spin = GameObject.Find("Finish(Clone)").transform.eulerAngles.y;
        }
        mainRigid.velocity = Vector3.zero;
        mainRigid.angularVelocity = Vector3.zero;
        driftRigid.velocity = Vector3.zero;
        driftRigid.angularVelocity = Vector3.zero;
        foreach (Rigidbody wheel in wheels) {
            wheel.isKinematic = true;
            wheel.velocity = Vector3.zero;
            wheel.angularVelocity = Vector3.zero;
        }
        drifter.targetRotation = Quaternion.Euler(Vector3.zero);
        // The car root sits at -90 on x, so the finish object's yaw is applied on z.
        car.transform.eulerAngles = new Vector3(-90, 0, spin);
        car.transform.position = position;
        mainRigid.transform.localEulerAngles = Vector3.zero;
        mainRigid.transform.localPosition = Vector3.zero;
        body.Reset();
        if (raceTime) {
            raceTime.Reset();
            raceTime.enable = false;
        }
        // The car stays kinematic for 0.2 s, so the new pose settles before physics resumes.
        Invoke("UnFreeze", 0.2f);
    }

    void UnFreeze() {
        // The replayer is used whenever replaySystem is set, so the two must be assigned together.
        if (replaySystem) {
            replaySystem.StopRecording();
            replaySystem.replayer.StopPlayback();
        }
        mainRigid.isKinematic = false;
        driftRigid.isKinematic = false;
        foreach (Rigidbody wheel in wheels) {
            wheel.isKinematic = false;
            wheel.AddRelativeTorque(Vector3.up * -50);
        }
        mainRigid.AddForce(Vector3.up * 10);
    }
    public void ResetPositions() {
        for (int i = 0; i < wheels.Length; i++) {
            wheels[i].transform.localPosition = positions[i];
            wheels[i].transform.localEulerAngles = rotations[i];
        }
    }

    public void SetStatic() {
        mainRigid.isKinematic = true;
        driftRigid.isKinematic = true;
        foreach (Rigidbody wheel in wheels) {
            wheel.isKinematic = true;
        }
    }
}

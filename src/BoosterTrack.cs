/*
 * Spins two wheel transforms each frame and pushes any entering rigidbody tagged "Player" along
 * the track's local left axis.
 */
using UnityEngine;

public class BoosterTrack : MonoBehaviour {

    public Transform wheel1;
    public Transform wheel2;

    public float boostForce;

	// Update is called once per frame
	void Update () {
        // Only wheel1 is checked, so wheel2 must be assigned whenever wheel1 is.
        if (wheel1 != null)
        {
            wheel1.Rotate(Vector3.forward * -10);
            wheel2.Rotate(Vector3.forward * 10);
        }
	}

    void OnTriggerEnter(Collider other)
    {
        if (other.GetComponent<Rigidbody>() && other.tag == "Player")
        {
            print("BOOST!");
            // Applies a single force on entry, so the push scales with boostForce.
            Vector3 thrustVector = transform.TransformDirection(Vector3.left * boostForce);
            other.GetComponent<Rigidbody>().AddForce(thrustVector);
        }
    }
}

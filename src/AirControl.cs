using UnityEngine;

public class AirControl : MonoBehaviour {
    public Rigidbody mainRigidbody;
    public float controlAmount;
    public InputHandler userInput;

	// Update is called once per frame
	void FixedUpdate () {
        // Torque about local x scales with input; zero input applies none.
        mainRigidbody.AddRelativeTorque(Vector3.left * (controlAmount * userInput.axis1));
	}
}

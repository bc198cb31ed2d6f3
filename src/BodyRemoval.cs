/*
 * Detaches the body object from the vehicle after a hard impact taken while airborne, giving it
 * its own Rigidbody and switching the collider to the normal material. Reset reverses this and
 * reattaches the body at zero local offset.
 */
using UnityEngine;

public class BodyRemoval : MonoBehaviour {

    public Controls controlScript;
    public float bodyStrength;
    public GameObject body;
    public MeshCollider col;
    public PhysicMaterial slidey;
    public PhysicMaterial normal;
    bool removed;

    private bool jumping;

    void OnCollisionEnter(Collision collider) {
        Vector3 rayLocation = transform.TransformDirection(Vector3.back);
        // A hit within 1 unit along the local back direction counts as grounded.
        if (Physics.Raycast(transform.position, rayLocation, 1)) {
            jumping = false;
        }
        else {
            jumping = true;
        }

            if (!removed)
            {
                // Both conditions must hold: with bodyStrength 10, an impact at relative speed 12
                // and no ray hit detaches the body.
                if (collider.relativeVelocity.magnitude > bodyStrength && jumping)
                {
                    Rigidbody bodyRigidBody = body.AddComponent<Rigidbody>();
                    bodyRigidBody.interpolation = RigidbodyInterpolation.Extrapolate;
                    body.transform.parent = null;
                    // Layer 2 is Unity's Ignore Raycast layer.
                    body.layer = 2;
                    col.sharedMaterial = normal;
                    // Once set, further collisions are ignored until Reset.
                    removed = true;
                }
            }
	}

    public void Reset() {
        if (body.GetComponent<Rigidbody>())
        {
            // Removes the Rigidbody added on detach; Destroy takes effect at the end of the frame.
            Destroy(body.GetComponent<Rigidbody>());
        }
        
        // Restores layer 8 and parenting so the body rides with the vehicle again.
        body.layer = 8;
        body.transform.parent = transform;
        body.transform.localPosition = Vector3.zero;
        body.transform.localEulerAngles = Vector3.zero;
        col.sharedMaterial = slidey;
        removed = false;
    }
}

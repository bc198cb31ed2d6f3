/*
 * Places shadow1 on the ground below the object. It casts 100 units down from target1 and target2
 * and averages their hits, then takes the middle cast's hit if that is higher. The shadow sits
 * 0.05 above the chosen point, and when rotate is set, its right axis turns toward the surface
 * normal.
 */
using UnityEngine;

public class ShadowTest : MonoBehaviour {
    public Transform target1;
    public Transform target2;
    public Transform middle;
    public Transform shadow1;
    public LayerMask layerMask;

    public bool rotate;

	// Use this for initialization
	void Start () {
	}
	// Update is called once per frame
	void Update () {
        Vector3 theLocation = Vector3.zero;
        Vector3 normal = Vector3.zero;
        RaycastHit hit;
        // Casts 100 units down from both targets and averages the hits.
        int hits = 0;
        if (Physics.Raycast(target1.position, -Vector3.up, out hit, 100, layerMask)) {
            theLocation = hit.point;
            normal =  hit.normal;
            hits++;
        }
        RaycastHit hit2;
        if (Physics.Raycast(target2.position, -Vector3.up, out hit2, 100, layerMask)) {
            theLocation = theLocation + hit2.point;
            normal = normal + hit2.normal;
            hits++;
        }
        // Max(hits, 1) prevents division by zero. Hits at y 1 and 3 average to 2, and with no hits
        // the point stays at the origin.
        theLocation = theLocation / Mathf.Max(hits, 1);
        normal = normal / Mathf.Max(hits, 1);

        RaycastHit hit3;
        if (Physics.Raycast(middle.position, -Vector3.up, out hit3, 100, layerMask)) {
            // The middle hit wins only if it is higher: an average of 2 against a middle hit at
            // 2.5 uses the middle.
            if (hit3.point.y > theLocation.y) {
                theLocation = hit3.point;
                normal = hit3.normal;
            }
        }
        shadow1.position = theLocation + Vector3.up * 0.05f;
        if (rotate) {
            shadow1.rotation = Quaternion.FromToRotation(Vector3.right, normal);
        }
	}
}

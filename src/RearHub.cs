/*
 * Each frame copies target's local z onto this transform, keeping its own x and y.
 */
using UnityEngine;

public class RearHub : MonoBehaviour {
	public Transform thisTrans, target;
	void Update () {
		Vector3 tPos = thisTrans.localPosition;
		thisTrans.localPosition = new Vector3(tPos.x, tPos.y, target.localPosition.z);
	}
}

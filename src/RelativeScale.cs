/*
 * Each frame, sets this object's local z-scale to scale + 1 - parentZ * scale, so scale 0.5 with a
 * parent z of 2 gives 0.5. Under a grandparent named "1x1CornerNoWalls(Clone)", the mesh and
 * collider are hidden. In scene index 2, it is set once and then stops.
 */
using UnityEngine;

public class RelativeScale : MonoBehaviour {
    public float scale;
    public MeshRenderer render;
    public MeshCollider col;

	void Start () {
        SetScale();
        if (Application.loadedLevel == 2) {
            this.enabled = false;
        }
	}
    void Update () {
        SetScale();
	}
    void SetScale() {
        if(transform.parent.parent.name == "1x1CornerNoWalls(Clone)") {
            render.enabled = false;
            col.enabled = false;
        } else {
            render.enabled = true;
            col.enabled = true;
        }
        float scaleNew = transform.parent.localScale.z;
        scaleNew *= scale;
        scaleNew = scale + 1 - scaleNew;
        transform.localScale = new Vector3(1, 1, scaleNew);
    }
}

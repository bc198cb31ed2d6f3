/*
 * Forces the local scale back to (1,1,1) whenever it changes. Outside scene index 1, it disables
 * itself after the first correction, so later scale changes there remain.
 */
using UnityEngine;

public class ScaleOverride : MonoBehaviour {
    Vector3 startScale = new Vector3(1, 1, 1);

    void Start() {
    }

    void Update() {
        if (transform.localScale != startScale) {
            transform.localScale = startScale;
            if (Application.loadedLevel != 1) {
                this.enabled = false;
            }
        }
    }
}

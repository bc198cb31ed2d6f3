/*
 * Sets the application's target frame rate to FPS once, at Start.
 */
using UnityEngine;

public class SetFPS : MonoBehaviour {
    public int FPS;
	void Start () {
        Application.targetFrameRate = FPS;
	}
}

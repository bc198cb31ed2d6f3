/*
 * Pressing K saves a PNG named after a counter stored in PlayerPrefs, then increments the counter
 * so the next capture gets a new name. OnDrawGizmos copies the current screen size into
 * screenResolution.
 */
using UnityEngine;

public class Screenshots : MonoBehaviour {
    public int supersize;
    public string filePath;
    public Vector2 screenResolution = new Vector2();
 
    void LateUpdate() {
        if (Input.GetKeyDown("k")) {
            int take = PlayerPrefs.GetInt("ScreenShot");
            // supersize scales the output resolution.
            ScreenCapture.CaptureScreenshot(filePath + "/Screenshot" + take + ".png", supersize);
            PlayerPrefs.SetInt("ScreenShot", take + 1);
        }
    }

    void OnDrawGizmos() {
        screenResolution[0] = Screen.width;
        screenResolution[1] = Screen.height;
    }
}

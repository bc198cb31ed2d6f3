/*
 * Keeps only one camera in the array active. It restores the saved index on start and cycles
 * through the cameras on ChangeCamera. The active Camera is handed to the replay player when one
 * is set.
 */
using UnityEngine;

public class CamSwitcher : MonoBehaviour {
    public GameObject[] cameras;
    public PlayReplay replayer;
    public int current;

	// Use this for initialization
	void Start () {
        // A missing key gives 0; the saved index must still fall within the array.
        current = PlayerPrefs.GetInt("CamSetting");
        foreach (GameObject camera in cameras)
        {
            camera.SetActive(false);
        }
        cameras[current].SetActive(true);

        if (replayer != null)
        {
            replayer.cam = cameras[current].GetComponent<Camera>();
        }
	}
	
	public void ChangeCamera() {
        current++;
        // Wraps around, so with 3 cameras, index 2 moves to 3 and then resets to 0.
        if (current > cameras.Length - 1)
        {
            current = 0;
        }
        foreach (GameObject camera in cameras)
        {
            camera.SetActive(false);
        }
        cameras[current].SetActive(true);

        if (replayer != null)
        {
            replayer.cam = cameras[current].GetComponent<Camera>();
        }

        // Saves the index so the next Start restores this camera.
        PlayerPrefs.SetInt("CamSetting", current);
    }
}

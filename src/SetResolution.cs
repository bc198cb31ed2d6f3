/*
 * At start, limits a fullscreen display to 1080 pixels tall, or to 720 if its height is strictly
 * between 720 and 1080, keeping the aspect ratio. For example, 2560x1440 becomes 1920x1080. A
 * height of exactly 1080, or 720 or less, is left alone.
 */
using UnityEngine;

public class SetResolution : MonoBehaviour {
	// Use this for initialization
	void Start () {
        float width = Screen.width;
        float height = Screen.height;
        float ratio = width / height;
        if (Screen.height > 1080) {
            int useWidth = Mathf.RoundToInt(1080f * ratio);
            Screen.SetResolution(useWidth, 1080, true);
        } else if (Screen.height < 1080 && Screen.height > 720) {
            int useWidth = Mathf.RoundToInt(720f * ratio);
            Screen.SetResolution(useWidth, 720, true);
        }
	}
	
}

/*
 * Two-state toggle stored as a PlayerPrefs int. A value of 1 shows offToggle and hides onToggle
 * and extra, and 0 does the reverse. Start changes objects only when the stored value is 1, so the
 * scene's starting layout stands for 0. It also hides optionsMenu.
 */
using UnityEngine;

public class SettingToggle : MonoBehaviour {
    public string playerPref;
    public GameObject onToggle;
    public GameObject offToggle;
    public GameObject extra;
    public GameObject optionsMenu;
	// Use this for initialization
	void Start () {
        if (PlayerPrefs.GetInt(playerPref) == 1) {
            onToggle.SetActive(false);
            offToggle.SetActive(true);
            if (extra) {
                extra.SetActive(false);
            }
        }
        if (optionsMenu) {
            optionsMenu.SetActive(false);
        }
	}
	
	public void Click () {
        // Only 0 counts as off here, so any other stored value becomes 0 on the first click.
        if (PlayerPrefs.GetInt(playerPref) == 0) {
            PlayerPrefs.SetInt(playerPref, 1);
            onToggle.SetActive(false);
            offToggle.SetActive(true);
            if (extra) {
                extra.SetActive(false);
            }
        } else {
            PlayerPrefs.SetInt(playerPref, 0);
            onToggle.SetActive(true);
            offToggle.SetActive(false);
            if (extra) {
                extra.SetActive(true);
            }
        }
	}
}

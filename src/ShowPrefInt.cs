/*
 * Each frame, shows the PlayerPrefs int stored under pref in the target text, or 0 if the key is
 * missing.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShowPrefInt : MonoBehaviour {
    public Text target;
    public string pref;
    void Update() {
        target.text = PlayerPrefs.GetInt(pref).ToString();
    }
}

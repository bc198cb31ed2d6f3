/*
 * Sends usage events to a remote script as form posts, one coroutine per event, with the event
 * type and a coarse device label. Awake publishes this component as a static instance so other
 * scripts can call UpdateValue. Start sends a "newplayer" event once per install, using a
 * PlayerPrefs flag to remember it.
 */
using UnityEngine;
using System.Collections;

public class Analytics : MonoBehaviour {

	public static Analytics instance;

	void Awake(){
		// If several instances wake, the last one wins.
		instance = this;
	}

	// Use this for initialization
	void Start () {
        if (PlayerPrefs.GetInt("NewPlayer") != 1)
        {
            UpdateValue("newplayer");
            PlayerPrefs.SetInt("NewPlayer", 1);
        }
	}


    public void UpdateValue(string type) {
		// The coroutine runs on this component, so a request is cut short if this object is
		// disabled or destroyed.
		StartCoroutine(SendValue(type));
	}

	public IEnumerator SendValue(string type){
        // Any platform other than Android or iPhone is reported as "PC".
        string device = "PC";
        if (Application.platform == RuntimePlatform.Android)
        {
            device = "Android";
        } else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            device = "IOS";
        }

		WWWForm form = new WWWForm();
        
		form.AddField("Type", type);
        form.AddField("Device", device);
		string url = "http://belvono.example/RCGame/Analytics.php";

		WWW upload = new WWW(url, form);
		// Waits until the request completes; failures are only printed and never retried.
		yield return upload;
		if (!string.IsNullOrEmpty(upload.error))
		{
			print("Error: " + upload.error);
		}
		else
		{
			print(type + " success");
		}
	}
}

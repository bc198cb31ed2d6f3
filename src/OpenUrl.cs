/*
 * Opens httpURL in the system's handler when a button calls OpenURL.
 */
using UnityEngine;

public class OpenUrl : MonoBehaviour {
	public string httpURL;
	public void OpenURL(){
		Application.OpenURL (httpURL);
	}
}

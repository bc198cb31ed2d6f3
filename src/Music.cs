/*
 * Keeps a music player alive across scene loads and mutes it in scenes 1 and 2. The persistent
 * copy is renamed "Music Source 1" 0.2 s after each load. It then hands itself to the MusicSetting
 * toggle as extra and destroys any newly loaded "Music Source".
 */
using UnityEngine;

public class Music : MonoBehaviour {
	public SettingToggle musicSet;
	public AudioSource source;
	void Start () {
		DontDestroyOnLoad(gameObject);
	}
	void OnLevelWasLoaded(){
		if(Application.loadedLevel == 1 || Application.loadedLevel == 2){
			source.enabled = false;
		}else{
			source.enabled = true;
		}
		if(gameObject.name == "Music Source 1"){
			if(GameObject.Find("MusicSetting")){
				musicSet = GameObject.Find("MusicSetting").GetComponent<SettingToggle>();
			}
			if(musicSet){
			musicSet.extra = gameObject;
			}
			if (GameObject.Find("Music Source")){
				Destroy(GameObject.Find("Music Source"));
			}
		}
		Invoke("Musics", 0.2f);
	}
	void Musics(){
		gameObject.name = "Music Source 1";
	}
}

/*
 * Routes UI button clicks for pausing, resuming, going home, voting, leaderboards and controls,
 * pausing the game by setting Time.timeScale to 0.
 */
using UnityEngine;

public class PauseMenu : MonoBehaviour {	
	public GameObject pauseButton, pauseMenu, resume, home, voteButton, voteMenu, leaderButton, startMenu, controlsButton, controlsMenu;
	public Timer time;
	public LoadLevel level;
	
	public void OpenVote(){
		// The vote button appears only on a track loaded with UseTemp 1 after at least one lap.
		// The vote panel also opens itself if this track ID has no Voted flag.
		if (PlayerPrefs.GetInt ("UseTemp") == 1 && time && time.laps > 0) {
			voteButton.SetActive (true);
			if (PlayerPrefs.GetInt ("Voted" + PlayerPrefs.GetString ("CurrentID")) == 0){
				voteMenu.SetActive (true);
			}
		}
	}
	
	public void OnClick(GameObject button){
		if(button == pauseButton){
			if(controlsMenu != null && controlsMenu.activeSelf){
				controlsMenu.SetActive(false);
				pauseMenu.SetActive(true);
			}else if(Time.timeScale != 0){	
				pauseMenu.SetActive(true);
				OpenVote ();
				Time.timeScale = 0;
			}else{	
				// Invoke runs on scaled time, so the scale is raised to 0.9 first; at 0 the 0.1 s
				// UnPause call would never fire.
				Time.timeScale = 0.9f;
				Invoke("UnPause", 0.1f);
			}
		}else if(button == resume){
			Time.timeScale = 0.9f;
			Invoke("UnPause", 0.1f);
		}else if(button == home){
			if(Application.loadedLevel != 1){
				Time.timeScale = 1;
				Application.LoadLevel(4);
			}else{
				Time.timeScale = 1;
				Application.LoadLevel(3);
			}
		}else if(button == voteButton){
			voteMenu.SetActive (true);
		}else if(button == leaderButton){
			startMenu.SetActive(true);
			pauseMenu.SetActive (false);
		}else if(button == controlsButton){
			controlsMenu.SetActive (true);
			pauseMenu.SetActive (false);
		}
	}
	void UnPause(){
		pauseMenu.SetActive(false);
		Time.timeScale = 1;
	}
}

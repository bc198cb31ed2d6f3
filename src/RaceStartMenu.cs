/*
 * Runs the pre-race menu for online tracks. It downloads the leaderboard, lets the player search
 * it, and starts a race against either a chosen entry's replay or the player's own saved replay.
 * Time is frozen while the menu is enabled and resumed when a choice closes it.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.UI;

public class RaceStartMenu : MonoBehaviour {
	public OnlineScores onlineScores;
	public RecordReplay replaySystem;
	public Text replayName;
	public Text onlineTime;
	public Restart restart;
	public GameObject StartMenuButton;
	[HideInInspector]
	public string userName;
	[HideInInspector]
	public float userTime;
	[HideInInspector]
	public bool racingUser;
	void Start () {
		if(PlayerPrefs.GetInt("UseTemp") == 1){
			StartCoroutine(onlineScores.GetScores(string.Empty, "GetScores", PlayerPrefs.GetString("CurrentID")));
		}else{
			// OnEnable runs before Start and freezes time, so a local track must restore timeScale
			// to 1 when the menu hides itself.
			gameObject.SetActive(false);
			StartMenuButton.SetActive(false);
			Time.timeScale = 1;
		}
	}
	void OnEnable () {
		StartCoroutine(onlineScores.GetScores(string.Empty, "GetScores", PlayerPrefs.GetString("CurrentID")));
		Time.timeScale = 0;
	}
	public void Search(Text searchTerm){
		StartCoroutine(onlineScores.GetScores(searchTerm.text, "Search", PlayerPrefs.GetString("CurrentID")));
	}
	
	public void RacePlayer(LevelTile tileInfo){
		restart.OnClick();
		// The clicked tile's levelNumber indexes the arrays from the last download.
		replaySystem.replayer.UseReplay(onlineScores.Replays[tileInfo.levelNumber]);
		replayName.text = onlineScores.UserNames[tileInfo.levelNumber];
		userName = onlineScores.UserNames[tileInfo.levelNumber];
		userTime = float.Parse(onlineScores.Scores[tileInfo.levelNumber]);
		onlineTime.text = onlineScores.UserNames[tileInfo.levelNumber] + "'s Time: " + ConvertTime(float.Parse(onlineScores.Scores[tileInfo.levelNumber]));
		Time.timeScale = 1;
		racingUser = true;
		gameObject.SetActive(false);
		restart.OnClick();
	}
	/// <summary>
	/// Formats seconds as minutes:seconds:fraction, where the fraction is the first three digits
	/// after the decimal point taken as text. For example, 75.4567 gives "1:15:456".
	/// </summary>
	string ConvertTime(float input){
		string minutes = Mathf.FloorToInt(input / 60).ToString();
		string seconds = Mathf.FloorToInt(input % 60).ToString();
		string miliSeconds = "0";
		if(input.ToString().Contains(".")){
			miliSeconds = input.ToString().Split('.')[1];
		}
		if(miliSeconds.Length > 3){
			miliSeconds = miliSeconds.Substring(0, 3);
		}
		return  minutes + ":" + seconds + ":" + miliSeconds;
	}
	
	public void Play(){
		restart.OnClick();
		// Setting loadPrefs makes StartPlayback read the player's own replay from PlayerPrefs.
		replaySystem.replayer.loadPrefs = true;
		replaySystem.replayer.StartPlayback();
		replayName.text = "You";
		onlineTime.text = string.Empty;
		racingUser = false;
		gameObject.SetActive(false);
		Time.timeScale = 1;
		restart.OnClick();
	}
}

using UnityEngine;
using System.Collections;

public class OnlineScores : MonoBehaviour {
		[HideInInspector]
		public bool downloaded;
		public GameObject placeHolder;
		public string[] UserNames;
		public string[] Scores;
		public string[] Replays;
		public CreateLeaderBoard boardCreator;
		[HideInInspector]
		public bool error;
	/// <summary>
	/// With no name, or when the request fails, score and replay are stored under FailedUpload plus
	/// the level ID, replacing any earlier entry.
	/// </summary>
	public IEnumerator UploadScore(string UserName, float Score, string Replay) {
		//This connects to a server side php script that will add the name and score.
		// Supply it with a string representing the players name and the players score.

		if (!string.IsNullOrEmpty(UserName)) {
			
			WWWForm form = new WWWForm();
			form.AddField("action", "SubmitHighscore");
			form.AddField("UserName",  UserName);
			// The level comes from the CurrentID preference, not from a parameter.
			form.AddField("Level", PlayerPrefs.GetString("CurrentID"));
			form.AddField("Score", Score.ToString());
			// The device ID is sent alongside the chosen name.
			form.AddField("UserID", SystemInfo.deviceUniqueIdentifier);
			form.AddField ("Replay", Replay);
			string url = "http://scores.example/RCGame/SubmitScore.php";
			WWW response = new WWW(url, form);
			yield return response;
			
			if(!string.IsNullOrEmpty(response.error)) {
				print ("Upload Failed: " + response.error);
				PlayerPrefs.SetString ("FailedUpload" + PlayerPrefs.GetString ("CurrentID"), Score + "," + Replay);
			}else{
				print ("Score Submited: " + response.text);
			}
		}else{
			PlayerPrefs.SetString ("FailedUpload" + PlayerPrefs.GetString ("CurrentID"), Score + "," + Replay);
			print (PlayerPrefs.GetString("FailedUpload" + PlayerPrefs.GetString ("CurrentID")));
		}
	}
	
	public IEnumerator GetScores(string Search, string Action, string Track) {
		//This connects to a server side php script that will retrieve the scores.

		string url = "http://scores.example/RCGame/GetScores.php";
		WWWForm form = new WWWForm(); //here you create a new form connection
		form.AddField("search", Search);
		form.AddField( "action", Action);
		form.AddField( "track", Track);
		
		WWW getHighScores = new WWW(url, form);
		yield return getHighScores; //Wait to continue until the PHP Data is retrieved
		
		// On error the board is not rebuilt and downloaded keeps its value.
		if (!string.IsNullOrEmpty(getHighScores.error)) { //if there is an error, tell us
			print(getHighScores.error);
			yield break;
		}
		
		// Entries are colon-separated name_score_replay, e.g. "a_61.5_x:b_70_y" gives two rows.
		string[] Data = getHighScores.text.Split(":"[0]);
		
		// A lone space means no results; the arrays are emptied and the placeholder stays visible.
		if (Data.Length > 0 && Data[0] != " ") { //verify that there is data avaliable
			UserNames = new string[Data.Length];
			Scores = new string[Data.Length];
			Replays = new string[Data.Length];
			for(int i = 0; i < Data.Length; i++){
				string[] toData = Data[i].Split ("_"[0]);
				UserNames[i] = toData[0];
				Scores[i] = toData[1];
				Replays[i] = toData[2];
			}
			placeHolder.SetActive(false);
		}else{//if there is no data, spit out these values.
			UserNames = new string[0];
			Scores = new string[0];
			Replays = new string[0];
		}
		// The board is rebuilt even when empty, before downloaded is set.
		boardCreator.CreateBoard ();
		downloaded = true;
	}
}

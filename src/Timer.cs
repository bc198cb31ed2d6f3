using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.UI;

public class Timer : MonoBehaviour {

	public float currentTime, lastLapTime;
	public bool enable;
    public Text timer, lastLap, bestLap, checkpointDis;
	private string minutes, seconds, milliseconds;
	public int totalCheckpoints, passedCheckpoints, laps;
    public LoadLevel levelInfo;

    public List<CheckPoint> checkpoints;

    public RecordReplay replaysystem;
    public OnlineScores onlineScore;
    public RaceStartMenu startMenu;

    public GameObject endRace;
    public GameObject rateMenu;
    
	// Use this for initialization
	void Start () {
        Invoke("StartInfo", 0.1f);
    }

    void StartInfo()
    {
        // UseTemp 0 reads the best time under the level's UID. Otherwise it reads under CurrentID.
        // A stored 0 means no best time.
        if (PlayerPrefs.GetInt("UseTemp") == 0)
            ConvertTime(PlayerPrefs.GetFloat(levelInfo.UID + "Time"));
        else
            ConvertTime(PlayerPrefs.GetFloat(PlayerPrefs.GetString("CurrentID") + "Time"));

        bestLap.text = minutes + ":" + seconds + ":" + milliseconds;
    }
	// Update is called once per frame
	void Update () {
        if (enable)
        {
            // currentTime is 0 only on the first running frame after a reset or a finished lap.
            // Recording and ghost playback restart each lap.
            if (currentTime == 0)
            {
                replaysystem.Record();
                replaysystem.replayer.StartPlayback();
            }

            currentTime += Time.deltaTime;

            ConvertTime(currentTime);

            // combines the instances to give the correct time format and display it.
            timer.text = minutes + ":" + seconds + ":" + milliseconds;
        }
        checkpointDis.text = passedCheckpoints + "/" + totalCheckpoints;

        // Audio paused when the race ended resumes once time is running again.
        if (AudioListener.pause && Time.timeScale != 0)
            AudioListener.pause = false;
	}	

	// This function is called when the player dies and resets the timer and checkpoints
	public void Reset () 
	{
		currentTime = 0;
		passedCheckpoints = 0;

        foreach (CheckPoint checkpoint in checkpoints)
		{
            checkpoint.Reset();
		}
        
		ConvertTime(currentTime);
        timer.text = minutes + ":" + seconds + ":" + milliseconds;
		checkpointDis.text = passedCheckpoints + "/" + totalCheckpoints;
	}

    /// <summary>
    /// Example: 75.25 gives "1", "15", "25". The milliseconds are the decimal digits as printed,
    /// cut to three and not padded, so 75.5 shows 1:15:5. Invariant culture keeps '.' as the
    /// separator in every locale.
    /// </summary>
    void ConvertTime(float input)
    {
        // These three lines convert the float being brought in into three seperate string values which can then be combined to form a propoer time format.
        minutes = Mathf.FloorToInt(input / 60).ToString();
        seconds = Mathf.FloorToInt(input % 60).ToString();

        if (input.ToString(CultureInfo.InvariantCulture).Contains("."))
            milliseconds = input.ToString(CultureInfo.InvariantCulture).Split('.')[1];
        else
            milliseconds = "0";

        if (milliseconds.Length > 3)
            milliseconds = milliseconds.Substring(0, 3);
    }

	// This is called when the player crosses the finish line to either end the race or incriment the lap count
	public void endLap ()
	{
        // A lap counts only with every checkpoint passed and more than one second elapsed.
        if (totalCheckpoints == passedCheckpoints && currentTime > 1)
		{
            replaysystem.StopRecording();
            replaysystem.replayer.StopPlayback();
			lastLap.text = timer.text;
			lastLapTime = currentTime;

            if (PlayerPrefs.GetInt("UseTemp") == 0)
            {
                // A stored 0 means no best yet, so the first finished lap is always saved.
                if (currentTime < PlayerPrefs.GetFloat(levelInfo.UID + "Time") || PlayerPrefs.GetFloat(levelInfo.UID + "Time") == 0)
                {
                    replaysystem.SaveReplay(replaysystem.replay, levelInfo.UID + "Replay");
                    PlayerPrefs.SetFloat(levelInfo.UID + "Time", currentTime);
                    bestLap.text = minutes + ":" + seconds + ":" + milliseconds;
                }
            }
            else
            {
				// if is current round best = player, send endgame to player
                if (currentTime < startMenu.userTime && startMenu.racingUser)
				{
					if(PlayerPrefs.GetInt("Voted" + PlayerPrefs.GetString("CurrentID")) == 0)
						rateMenu.SetActive(true);

					endRace.SetActive(true);

					AudioListener.pause = true;
				}

				// if current round best < best, save replay, save time
                if (currentTime < PlayerPrefs.GetFloat(PlayerPrefs.GetString("CurrentID") + "Time") || PlayerPrefs.GetFloat(PlayerPrefs.GetString("CurrentID") + "Time") == 0)
                {
                    replaysystem.SaveReplay(replaysystem.replay, PlayerPrefs.GetString("CurrentID") + "Replay");
                    PlayerPrefs.SetFloat(PlayerPrefs.GetString("CurrentID") + "Time", currentTime);
                    bestLap.text = minutes + ":" + seconds + ":" + milliseconds;

					// will send to leaderboards under 6 min
					if (float.Parse(minutes) < 6)
					{
						StartCoroutine(onlineScore.UploadScore(PlayerPrefs.GetString("UserName"), currentTime, replaysystem.lastSavedReplay));
					}
                    else
                    {
						StartCoroutine(onlineScore.UploadScore(PlayerPrefs.GetString("UserName"), currentTime, "-"));
                        print("replay too long");
                    }
                }
            }

            // Lap state resets so the next lap starts recording fresh.
            currentTime = 0;
			passedCheckpoints = 0;
			laps++;
            foreach (CheckPoint checkpoint in checkpoints)
            {
                checkpoint.Reset();
            }
            replaysystem.ResetRecording();
		}
	}

}

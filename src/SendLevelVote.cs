/*
 * Sends an up or down vote for the level in PlayerPrefs "CurrentID" to a web endpoint. The last
 * vote is kept per level under "Voted" + ID (0 none, 1 up, 2 down). A first vote sends ±1,
 * switching sides sends ±2, and repeating the same vote just hides the object. hasClicked blocks
 * further clicks until the request finishes. Upvoted IDs are also kept in the comma list
 * "UpVotedLevels".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SendLevelVote : MonoBehaviour {
    public LoadLevel level;
    bool hasClicked;

    public IEnumerator RateLevel(bool upVote, bool twice) {
        WWWForm form = new WWWForm();
        form.AddField("LevelID", PlayerPrefs.GetString("CurrentID"));
        // Switching sides sends 2, for example -2 when going from up to down.
        int vote = 1;
        if (twice) {
            vote += 1;
        }
        if (upVote) {
            form.AddField("Rating", vote);
        } else {
            form.AddField("Rating", -vote);
        }
        string url = "http://recharge-game.example/RCGame/Vote.php";
        WWW upload = new WWW(url, form);
        yield return upload;
        if (!string.IsNullOrEmpty(upload.error)) {
            print(upload.error);
        } else {
            print("Rated: " + upVote);
        }
        // The vote state is stored whether or not the request failed.
        if (upVote) {
            PlayerPrefs.SetInt("Voted" + PlayerPrefs.GetString("CurrentID"), 1);
        } else {
            PlayerPrefs.SetInt("Voted" + PlayerPrefs.GetString("CurrentID"), 2);
        }
        hasClicked = false;
        gameObject.SetActive(false);
    }

    public void VoteUp() {
        if (!hasClicked) {
            if (PlayerPrefs.GetInt("Voted" + PlayerPrefs.GetString("CurrentID")) == 0) {
                StartCoroutine(RateLevel(true, false));
                hasClicked = true;
                // Appends ",ID" to the upvoted list.
                PlayerPrefs.SetString("UpVotedLevels", PlayerPrefs.GetString("UpVotedLevels") + "," + PlayerPrefs.GetString("CurrentID"));
            } else if (PlayerPrefs.GetInt("Voted" + PlayerPrefs.GetString("CurrentID")) == 2) {
                StartCoroutine(RateLevel(true, true));
                hasClicked = true;
                PlayerPrefs.SetString("UpVotedLevels", PlayerPrefs.GetString("UpVotedLevels") + "," + PlayerPrefs.GetString("CurrentID"));
            } else {
                gameObject.SetActive(false);
            }
        }
    }

    public void VoteDown() {
        if (!hasClicked) {
            if (PlayerPrefs.GetInt("Voted" + PlayerPrefs.GetString("CurrentID")) == 0) {
                StartCoroutine(RateLevel(false, false));
                hasClicked = true;
            } else if (PlayerPrefs.GetInt("Voted" + PlayerPrefs.GetString("CurrentID")) == 1) {
                StartCoroutine(RateLevel(false, true));
                hasClicked = true;
            } else {
                gameObject.SetActive(false);
            }
            // Rebuilds the list without the current ID and without empty entries: ",12,34" with ID
            // 12 becomes ",34". This runs on every down click, repeats included.
            string[] upVs = PlayerPrefs.GetString("UpVotedLevels").Split(',');
            string update = string.Empty;
            foreach (string upV in upVs) {
                if (upV != PlayerPrefs.GetString("CurrentID") && upV != string.Empty) {
                    update += ("," + upV);
                }
            }

            PlayerPrefs.SetString("UpVotedLevels", update);
        }
    }

    void Close() {
    }
}

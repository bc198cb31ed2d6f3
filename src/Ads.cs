/*
 * Plays Unity Ads placements: a plain "video" ad with no result handling, and a "rewardedVideo" ad
 * whose callback grants coins. Only a Finished result adds coinReward to the "Coins" total saved
 * in PlayerPrefs, refreshes coinText and reports an event through the shared Analytics.instance.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class Ads : MonoBehaviour {

    public int coinReward;
    public Text coinText;

	public void ShowAd() {
        if (Advertisement.IsReady("video"))
        {
            Advertisement.Show("video");
        }
        else
        {
            print("ad not ready");
        }
    }

    public void ShowVideoAd()
    {
        if (Advertisement.IsReady("rewardedVideo"))
        {
            // Only the rewarded placement gets a callback, so the plain video never grants coins.
            var options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show("rewardedVideo", options);
        }
        else
        {
            print("ad not ready");
        }
    }

    private void HandleShowResult(ShowResult result)
    {
        if (result == ShowResult.Finished)
        {
            // Reads and writes the saved total in one step, for example 40 stored plus a reward of
            // 10 gives 50.
            PlayerPrefs.SetInt("Coins", PlayerPrefs.GetInt("Coins") + coinReward);
            coinText.text = "" + PlayerPrefs.GetInt("Coins");

            Analytics.instance.UpdateValue("Watched Add");
        }
    }
}

/*
 * Builds a leaderboard by cloning a template tile for each non-empty downloaded score, stacking
 * the clones downward from the template's start position. Scores are seconds and are shown as
 * minutes:seconds:fraction. Each rebuild first destroys every active child under the template's
 * parent. The template is active only while cloning.
 */
using UnityEngine;

public class CreateLeaderBoard : MonoBehaviour 
{
	public GameObject baseTile;
	public float seperationDistance;
	public OnlineScores scoreDownloader;
	Vector3 startPosition;

	void Start()
	{
		startPosition = baseTile.transform.position;
	}

	public void CreateBoard()
	{
		DeleteBoard();
		baseTile.SetActive(true);
		// Scores must have at least as many entries as UserNames, since both are indexed by i.
		for(int i = 0; i < scoreDownloader.UserNames.Length; i++)
		{
			if(scoreDownloader.Scores[i] != null && scoreDownloader.Scores[i] != string.Empty)
			{
				// Placement uses the raw index, so skipped empty scores leave gaps; entry i sits i
				// × seperationDistance below the start.
				GameObject tile = Instantiate(baseTile, startPosition - (Vector3.up * seperationDistance * i), Quaternion.identity);
				tile.transform.parent = baseTile.transform.parent;
				LevelTile levTile = tile.GetComponent<LevelTile>();
				levTile.Name.text = scoreDownloader.UserNames[i];
				levTile.Title.text = ConvertTime(float.Parse(scoreDownloader.Scores[i]));
				levTile.levelNumber = i;
				levTile.downloadButton.SetActive(true);
				tile.transform.localScale = Vector3.one;
			}
		}
		baseTile.SetActive(false);
	}
	string ConvertTime(float input)
	{
		// E.g. 75.25 gives 1 and 15, plus the printed decimals "25", cut to three, making
		// "1:15:25".
		string minutes = Mathf.FloorToInt(input / 60).ToString();
		string seconds = Mathf.FloorToInt(input % 60).ToString();
		string miliseconds = "0";
		if(input.ToString().Contains("."))
			miliseconds = input.ToString().Split('.')[1];
		if(miliseconds.Length>3)
			miliseconds = miliseconds.Substring(0, 3);
		return minutes + ":" + seconds + ":" + miliseconds;
	}
	void DeleteBoard()
	{
		// Destroy takes effect later, so childCount and the indices stay stable during the loop.
		for(int i = 0; i < baseTile.transform.parent.childCount; i++)
		{
			if(baseTile.transform.parent.GetChild(i).gameObject.activeSelf)
				Destroy(baseTile.transform.parent.GetChild(i).gameObject);
		}
	}
}

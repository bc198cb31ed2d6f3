using UnityEngine;
using System.Collections;

/// <summary>
/// Downloads the online level list and lays out one tile per level, as CreateLeaderBoard lays out
/// scores. The server answers records joined by ';', each "UID_title_creator_rating_levelData".
/// </summary>
public class DownloadLevels : MonoBehaviour {
	[HideInInspector]
	public bool downloaded;
	[HideInInspector]
	public bool error;
	public string[] LevelNames = new string[0];
	public string[] LevelInfos = new string[0];
	public string[] UIDs = new string[0];
	public GameObject baseTile;
	public float seperationDistance;
	public LevelSelection selection;

	public IEnumerator GetLevels(string Search, string Sort, string User) {
		downloaded = false;
		error = false;
		LevelNames = new string[0];
		LevelInfos = new string[0];
		UIDs = new string[0];
		WWWForm form = new WWWForm();
		form.AddField("Search", Search);
		form.AddField("Sort", Sort);
		form.AddField("User", User);
		string url = "http://levels.example/RCGame/GetLevels.php";
		WWW levels = new WWW(url, form);
		yield return levels;

		if (!string.IsNullOrEmpty(levels.error)) {
			print(levels.error);
			error = true;
			yield break;
		}
		string[] records = levels.text.Trim().Length > 0 ? levels.text.Trim().Split(';') : new string[0];
		string[] names = new string[records.Length];
		string[] ratings = new string[records.Length];
		string[] creators = new string[records.Length];
		string[] infos = new string[records.Length];
		string[] ids = new string[records.Length];
		for (int i = 0; i < records.Length; i++) {
			string[] fields = records[i].Split('_');
			ids[i] = fields[0];
			names[i] = fields[1];
			creators[i] = fields[2];
			ratings[i] = fields[3];
			infos[i] = fields[4];
		}
		UIDs = ids;
		LevelNames = names;
		LevelInfos = infos;
		CreateTiles(creators, ratings);
		downloaded = true;
	}

	/// <summary>
	/// Asks for the levels whose IDs this device voted up, then lets the level list show the first.
	/// </summary>
	public void GetFaveLevels() {
		StartCoroutine(GetFaves());
	}

	IEnumerator GetFaves() {
		yield return StartCoroutine(GetLevels(PlayerPrefs.GetString("UpVotedLevels"), "My Favorites", "None"));
		selection.FinishFavorites();
	}

	void CreateTiles(string[] creators, string[] ratings) {
		// Clones of the template are removed first; the template itself stays hidden.
		for (int i = 0; i < baseTile.transform.parent.childCount; i++) {
			if (baseTile.transform.parent.GetChild(i).gameObject.activeSelf)
				Destroy(baseTile.transform.parent.GetChild(i).gameObject);
		}
		Vector3 startPosition = baseTile.transform.position;
		baseTile.SetActive(true);
		for (int i = 0; i < LevelNames.Length; i++) {
			GameObject tile = Instantiate(baseTile, startPosition - (Vector3.up * seperationDistance * i), Quaternion.identity);
			tile.transform.parent = baseTile.transform.parent;
			LevelTile levTile = tile.GetComponent<LevelTile>();
			levTile.Name.text = creators[i];
			levTile.Title.text = LevelNames[i];
			levTile.Rating.text = ratings[i];
			levTile.levelNumber = i;
			levTile.downloadButton.SetActive(true);
			tile.transform.localScale = Vector3.one;
		}
		baseTile.SetActive(false);
	}
}

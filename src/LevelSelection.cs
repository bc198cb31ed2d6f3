/*
 * Runs the level select screen by raycasting from the UI camera on each mouse release and matching
 * the hit object against its button fields. Most state lives in PlayerPrefs shared with LoadLevel.
 * Local levels are consecutive strings Level0, Level1 and so on, and CurrentLevel picks one.
 * PlayOrEdit holds play (0) or build (1) mode, and UseTemp marks that the downloaded level in
 * tempLevel is shown. Arrows move CurrentLevel and reload through levelLoader, the online list
 * fills from DownloadLevels coroutines, and every handled hit ends with SetArrows.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public class LevelSelection : MonoBehaviour {
    int levelToLoad;
    public Camera UICam;
    public GameObject left;
    public GameObject right;
    public GameObject play;
    public GameObject build;
    public GameObject back;
    public GameObject playButton;
    public GameObject buildButton;
    public GameObject createNew;
    public GameObject deleteButton;
    public GameObject deleteMenu;
    public GameObject deleteYes;
    public GameObject deleteNo;
    public GameObject play2;
    public GameObject build2;
    public GameObject onlinePlayButton;
    public GameObject searchMenu;

    public GameObject createButton;
    public GameObject startMenu;

    public LoadLevel levelLoader;
    public Text levelTitle;
    public Text sceneTitle;

    public Text onlineTitle;

    public UploadLevel levelUploader;

    public GameObject uploadButton;
    public GameObject uploadMenu;
    public GameObject uploadYes;
    public GameObject uploadNo;

    public GameObject warningMenu;
    public GameObject warningClose;

    public GameObject duplicateMenu;
    public GameObject dupClose;

    public GameObject noTitleMenu;
    public GameObject noTitleClose;

    public DownloadLevels downloader;

    public GameObject downloadButton;
    public GameObject onlineLevels;

    public GameObject shareMenu;

    public Dropdown sortType;

	/// <summary>
	/// Screen position at mouse press, compared at release to tell a drag from a tap.
	/// </summary>
	public Vector2 mousePos;
	/// <summary>
	/// Set when the pointer moved more than 15 pixels between press and release, so scrolling the
	/// online list does not also pick a tile; cleared at the end of every release.
	/// </summary>
	public bool cantClick;
	bool sortOpen;


	void Start () {
        // With no data in the current slot the screen starts in build mode with the create panel
        // open and the play and upload groups hidden; PlayOrEdit is forced to 1 before SetMode
        // reads it.
        if (PlayerPrefs.GetString("Level" + PlayerPrefs.GetInt("CurrentLevel")) == string.Empty)
        {
            PlayerPrefs.SetInt("PlayOrEdit", 1);
            createNew.SetActive(true);
            left.SetActive(false);
            right.SetActive(false);
            play2.transform.parent.gameObject.SetActive(false);
            uploadButton.transform.parent.gameObject.SetActive(false);
        }
        SetMode(PlayerPrefs.GetInt("PlayOrEdit"));

        levelTitle.text = levelLoader.thisLevel.title;
        // UseTemp of 1 means a downloaded level is still held in tempLevel, so the online list is
        // reopened with fixed search and user arguments and the dropdown's current sort text.
        if (PlayerPrefs.GetInt("UseTemp") == 1)
        {
            StartCoroutine(downloader.GetLevels("Test", sortType.options[sortType.value].text, "Belvono"));
            onlineLevels.SetActive(true);
        }

	}

	/// <summary>
	/// Mode 0 shows the play button and hides the create panel and the play2 and upload groups;
	/// mode 1 shows the build button and clears UseTemp so the local slot is the shown level. Any
	/// other value only refreshes the arrows.
	/// </summary>
	void SetMode (int mode) {
        if (mode == 0)
        {
            playButton.SetActive(true);
            buildButton.SetActive(false);
            levelLoader.UnSerialize();
            createNew.SetActive(false);
            play2.transform.parent.gameObject.SetActive(false);
            uploadButton.transform.parent.gameObject.SetActive(false);
        }
        if (mode == 1)
        {
            playButton.SetActive(false);
            buildButton.SetActive(true);
            PlayerPrefs.SetInt("UseTemp", 0);
            levelLoader.UnSerialize();
        }
        SetArrows();
	}
	
	// Update is called once per frame
	void Update () {
        levelTitle.text = levelLoader.thisLevel.title;
        if(Input.GetMouseButtonDown(0))
        {
            mousePos = Input.mousePosition;
        }
	    if(Input.GetMouseButtonUp(0))
        {
			if(Vector2.Distance(mousePos, Input.mousePosition) > 15)
            {
                cantClick = true;
            }
            Ray ray = UICam.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            
            if (Physics.Raycast(ray, out hit, 100))
            {
                if (hit.collider.gameObject == left)
                {
                    // Steps back one slot. While the create panel is open CurrentLevel still
                    // points at the last saved level, so the panel closes and that level reloads
                    // instead: with Level0 to Level2 saved and the blank opened from slot 2, left
                    // reloads Level2.
                    int temp = PlayerPrefs.GetInt("CurrentLevel") - 1;
                    if (temp >= 0 && !createNew.activeSelf)
                    {
                        PlayerPrefs.SetInt("CurrentLevel", temp);
                        levelLoader.UnSerialize();
                    }
                    else if (PlayerPrefs.GetInt("UseTemp") == 1)
                    {
                        // On slot 0 with a downloaded level shown, leaving temp mode returns to
                        // the local level.
                        PlayerPrefs.SetInt("UseTemp", 0);
                        levelLoader.UnSerialize();
                    }
                    if (createNew.activeSelf)
                    {
                        createNew.SetActive(false);
                        play2.transform.parent.gameObject.SetActive(true);
                        uploadButton.transform.parent.gameObject.SetActive(true);
                        levelLoader.UnSerialize();
                    }
                }
                else if (hit.collider.gameObject == right)
                {
                    // Moves on only if the next slot holds data; otherwise it leaves temp mode, or
                    // in build mode opens a blank level without changing CurrentLevel. Example:
                    // Level0 and Level1 saved, CurrentLevel 1, slot 2 empty, so a blank grid
                    // appears.
                    int temp = PlayerPrefs.GetInt("CurrentLevel") + 1;
                    if (PlayerPrefs.GetString("Level" + temp) != string.Empty)
                    {
                        PlayerPrefs.SetInt("CurrentLevel", temp);
                        levelLoader.UnSerialize();
                    }
                    else if (PlayerPrefs.GetInt("UseTemp") == 1)
                    {
                        PlayerPrefs.SetInt("UseTemp", 0);
                        levelLoader.UnSerialize();
                    }
                    else if (PlayerPrefs.GetInt("PlayOrEdit") == 1)
                    {
                        levelLoader.CreateNew();
                        createNew.SetActive(true);
                        play2.transform.parent.gameObject.SetActive(false);
                        uploadButton.transform.parent.gameObject.SetActive(false);
                    }
                }
                else if (hit.collider.gameObject == play || hit.collider.gameObject == build || hit.collider.gameObject == onlinePlayButton || hit.collider.gameObject == play2)
                {
                    // A new level goes into the slot after the current one, or into the current
                    // one when it is empty: with Level0 to Level2 saved and CurrentLevel 2 it
                    // becomes Level3, with nothing saved it becomes Level0.
                    if (createNew.activeSelf)
                    {
                        if (PlayerPrefs.GetString("Level" + PlayerPrefs.GetInt("CurrentLevel")) != string.Empty)
                            PlayerPrefs.SetInt("CurrentLevel", PlayerPrefs.GetInt("CurrentLevel") + 1);
                        levelLoader.SaveLevel();
                    }
                    if(hit.collider.gameObject == play2 || hit.collider.gameObject == onlinePlayButton)
                    {
                        PlayerPrefs.SetInt("PlayOrEdit", 0);
                    }
                    //If in download mode, check if you have finished downloading
                    if (downloader.downloaded || !onlineLevels.activeSelf)
                    {
                        if (PlayerPrefs.GetInt("PlayOrEdit") == 0)
                        {
                            Application.LoadLevel(2);
                        }
                        else
                        {
                            Application.LoadLevel(1);
                        }
                    }
                }
                else if (hit.collider.gameObject == createButton)
                {
                    startMenu.SetActive(false);
                }
                else if (hit.collider.gameObject == deleteButton && !createNew.activeSelf && !uploadMenu.activeSelf)
                {
                    // The confirmation opens only when neither the create panel nor the upload
                    // confirmation is showing.
                    deleteMenu.SetActive(true);
                }
                else if (hit.collider.gameObject == deleteNo)
                {
                    deleteMenu.SetActive(false);
                }
                else if (hit.collider.gameObject == deleteYes)
                {
                    DeleteLevel();
                    deleteMenu.SetActive(false);
                }
                else if (hit.collider.gameObject == uploadButton && !createNew.activeSelf && !deleteMenu.activeSelf)
                {
                    // Checks run in order. An empty title asks for one. A PlayerPrefs int of 1
                    // under the title blocks the upload as a duplicate unless the user name
                    // matches a fixed name. Otherwise the scene must hold a CheckPoint(Clone)
                    // object, or a warning shows.
                    if (levelLoader.thisLevel.title == string.Empty)
                    {
                        noTitleMenu.SetActive(true);
                    }
                    else if (PlayerPrefs.GetInt(levelLoader.thisLevel.title) != 1 || PlayerPrefs.GetString("UserName") == "Belvono")
                    {
                        if (GameObject.Find("CheckPoint(Clone)"))
                        {
                            uploadMenu.SetActive(true);
                        }
                        else
                        {
                            warningMenu.SetActive(true);
                        }
                    }
                    else
                    {
                        duplicateMenu.SetActive(true);
                    }
                }
                else if (hit.collider.gameObject == dupClose)
                {
                    duplicateMenu.SetActive(false);
                }
                else if (hit.collider.gameObject == warningClose)
                {
                    warningMenu.SetActive(false);
                }
                else if (hit.collider.gameObject == noTitleClose)
                {
                    noTitleMenu.SetActive(false);
                }
                else if (hit.collider.gameObject == uploadNo)
                {
                    uploadMenu.SetActive(false);
                }
                else if (hit.collider.gameObject == uploadYes)
                {
                    // levelLoader.data is the string last read by UnSerialize or UnSerializeTemp,
                    // not one written by SaveLevel.
                    StartCoroutine(levelUploader.UploadALevel(PlayerPrefs.GetString("UserName"), levelLoader.thisLevel.title, levelLoader.data));
                    uploadMenu.SetActive(false);
                }
                else if(hit.collider.gameObject == back)
                {
                    // Back closes one layer per click. The share menu gives way to the online
                    // list, fetching Newest if no download finished. The online list closes only
                    // after its download finished or failed. A hidden start menu reappears. A held
                    // downloaded level reopens the list. Otherwise scene 0 loads.
                    if(shareMenu.activeSelf)
                    {
                        shareMenu.SetActive(false);
                        if(!downloader.downloaded)
                            StartCoroutine(downloader.GetLevels("None", "Newest", "None"));
                        sortType.value = 4;
                        onlineLevels.SetActive(true);
                        createNew.SetActive(false);
                        startMenu.SetActive(false);
                        LoadFirstOnList();

                    }
                    else if (onlineLevels.activeSelf)
                    {
                        if (downloader.downloaded || downloader.error)
                        {
                            onlineLevels.SetActive(false);
                            startMenu.SetActive(true);
                            PlayerPrefs.SetInt("UseTemp", 0);
                            levelLoader.UnSerialize();
                            if (PlayerPrefs.GetString("Level" + PlayerPrefs.GetInt("CurrentLevel")) == string.Empty)
                                createNew.SetActive(true);
                        }
                    }
                    else if (!startMenu.activeSelf)
                        startMenu.SetActive(true);
                    else if (PlayerPrefs.GetInt("UseTemp") == 1)
                    {
                        onlineLevels.SetActive(true);
                        createNew.SetActive(false);
                    }
                    else
                    {
                        // MainMenu.Start reads this flag to skip its splash screen and open the
                        // edit view.
                        PlayerPrefs.SetInt("FromGame", 1);
                        Application.LoadLevel(0);
                    }
                }
                else if (hit.collider.gameObject == downloadButton)
                {
                    if(!downloader.downloaded)
                        StartCoroutine(downloader.GetLevels("None", sortType.options[sortType.value].text, "None"));
                    onlineLevels.SetActive(true);
                    createNew.SetActive(false);
                    startMenu.SetActive(false);
                    LoadFirstOnList();
                }
                else if(hit.collider.gameObject.name == "DownloadLevel" && !cantClick)
                {
                    // Tiles react only to taps; levelNumber indexes the downloader's parallel
                    // LevelInfos, UIDs and LevelNames arrays, and the chosen data goes into
                    // tempLevel before UnSerializeTemp loads it.
                    int levelNumber = hit.collider.gameObject.transform.parent.GetComponent<LevelTile>().levelNumber;
                    PlayerPrefs.SetString("tempLevel", downloader.LevelInfos[levelNumber]);
                    PlayerPrefs.SetString("CurrentID", downloader.UIDs[levelNumber].Trim());
                    levelLoader.UnSerializeTemp();
                    onlineTitle.text = downloader.LevelNames[levelNumber];
                }
               
                SetArrows();

            }
			// Cleared on every release, hit or not, so a drag blocks only that one release.
			cantClick = false;
        }
	}

    /// <summary>
    /// Loads entry 0 of the downloaded list; while LevelInfos is still empty it reschedules itself
    /// every 0.2 seconds, so it can be called right after starting a fetch.
    /// </summary>
    void LoadFirstOnList()
    {
        if (downloader.LevelInfos.Length > 0)
        {
            PlayerPrefs.SetString("tempLevel", downloader.LevelInfos[0]);
            PlayerPrefs.SetString("CurrentID", downloader.UIDs[0].Trim());
            levelLoader.UnSerializeTemp();
            onlineTitle.text = downloader.LevelNames[0];
        }
        else
            Invoke("LoadFirstOnList", 0.2f);
    }

    /// <summary>
    /// The first click only records that the dropdown opened by itself; the next hides it and
    /// resets the flag.
    /// </summary>
    public void SortClicked()
    {
        if (sortOpen)
        {
            sortType.Hide();
            sortOpen = false;
        }
        else
        {
            sortOpen = true;
        }
    }

	public void SortValueChanged ()
    {
        // Search and My Favorites are special entries: Search opens the search menu, My Favorites
        // asks the downloader for favorites, and any other entry's text is sent as the sort key
        // with the first result loaded when ready.
        if (sortType.options[sortType.value].text != "Search" && sortType.options[sortType.value].text != "My Favorites")
        {
            StartCoroutine(downloader.GetLevels("None", sortType.options[sortType.value].text, "None"));
            LoadFirstOnList();
            searchMenu.SetActive(false);
        }
        else if(sortType.options[sortType.value].text == "My Favorites")
        {
            downloader.GetFaveLevels();
        }
        else
        {
            searchMenu.SetActive(true);
        }
    }

    public void FinishFavorites()
    {
        LoadFirstOnList();
    }

    public void EnableSearch()
    {
        if (sortType.options[sortType.value].text == "Search" && !searchMenu.activeSelf)
            searchMenu.SetActive(true);
    }

    /// <summary>
    /// The term and current sort text go to the downloader, and the dropdown caption shows the term
    /// in place of the entry name.
    /// </summary>
    public void Search(Text searchTerm)
    {
        StartCoroutine(downloader.GetLevels(searchTerm.text, sortType.options[sortType.value].text, "None"));
        LoadFirstOnList();
        sortType.captionText.text = searchTerm.text;
        searchMenu.SetActive(false);
    }


    /// <summary>
    /// Removes the current slot by copying each later slot one place down until an empty slot is
    /// reached, which also empties the old last slot. Example: Level0 to Level2 saved, deleting
    /// slot 1 copies Level2 into Level1, then the empty Level3 into Level2, and stops.
    /// </summary>
    void DeleteLevel()
    {
        for (int i = PlayerPrefs.GetInt("CurrentLevel"); PlayerPrefs.GetString("Level" + i) != string.Empty; i++)
        {
            PlayerPrefs.SetString("Level" + i, PlayerPrefs.GetString("Level" + (i + 1)));
        }
        int temp = PlayerPrefs.GetInt("CurrentLevel");
        // After the shift the current slot holds the next level if there was one; otherwise build
        // mode steps back a slot, unless already at 0, and opens a blank level.
        if (PlayerPrefs.GetString("Level" + temp) != string.Empty)
        {
            PlayerPrefs.SetInt("CurrentLevel", temp);
            levelLoader.UnSerialize();
        }
        else if (PlayerPrefs.GetInt("PlayOrEdit") == 1)
        {
            if (PlayerPrefs.GetInt("CurrentLevel") > 0)
            {
                PlayerPrefs.SetInt("CurrentLevel", temp - 1);
            }
            levelLoader.CreateNew();
            createNew.SetActive(true);
            play2.transform.parent.gameObject.SetActive(false);
            uploadButton.transform.parent.gameObject.SetActive(false);
        }
        if (PlayerPrefs.GetInt("CurrentLevel") == 0 && PlayerPrefs.GetString("Level" + PlayerPrefs.GetInt("CurrentLevel")) == string.Empty)
        {
            left.SetActive(false);
            right.SetActive(false);
        }
        print(PlayerPrefs.GetInt("CurrentLevel"));
    }

    /// <summary>
    /// Both arrows are shown, then hidden as needed. For a local level, left hides on slot 0 or on
    /// a blank level over an empty slot. Right hides while a blank level is open in build mode, or
    /// in play mode with no next slot. A downloaded level or an open online list hides both.
    /// </summary>
    public void SetArrows()
    {
        int temp = PlayerPrefs.GetInt("CurrentLevel");
        left.SetActive(true);
        right.SetActive(true);
        if (PlayerPrefs.GetInt("UseTemp") == 0)
        {
            if (temp == 0 && !createNew.activeSelf || createNew.activeSelf && PlayerPrefs.GetString("Level" + temp) == string.Empty)
            {
                left.SetActive(false);
            }
            if (createNew.activeSelf && buildButton.activeSelf || playButton.activeSelf && PlayerPrefs.GetString("Level" + (temp + 1)) == string.Empty)
            {
                right.SetActive(false);
            }
        }
        else
        {
            left.SetActive(false);
            right.SetActive(false);
        }
        if(onlineLevels.activeSelf)
        {
            left.SetActive(false);
            right.SetActive(false);
        }
    }
}

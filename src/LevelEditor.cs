/*
 * Runs an in-scene track editor: a tap picks a placed piece, and buttons or preview grids swap its
 * base type and modifier, rotate it, raise or lower it, scale its modifier or flag it as a
 * checkpoint. Piece edits rebuild or move the scene object and then call updateInfo, which copies
 * type, modifier, rotation, height and scale into levelLoader.thisLevel.levelPieces at the piece's
 * number, keeping the object and its level entry matched. Update tells camera drags from taps,
 * while OnDown, HoldingButton and OnUp repeat a held button's action. Saving checks for a
 * checkpoint and a finish object, and the test button switches between editing and driving the
 * RcCar.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Globalization;

public class LevelEditor : MonoBehaviour
{
	/// <summary>
	/// Base piece prefabs; a piece type is an index into this array, and the same index places its
	/// preview at displaySeperation * index along the preview strip.
	/// </summary>
	public GameObject[] basePieces;
	/// <summary>
	/// Modifier sets indexed by piece type; each set's modifiers array lists what may be fitted to
	/// that type, and a modifier index of -1 means none.
	/// </summary>
	public Modifier[] modifierPieces;
	/// <summary>
	/// Only the entry at thisLevel.worldType is left active by ChangeWorld.
	/// </summary>
	public GameObject[] worldTypes;
	public GameObject heightPiece;
    public GameObject loweringPiece;
    public GameObject checkpointObject;

    [Space(10)]
    public  float maxHeight; // for clamping purposes
	public  float minHeight;// for clamping purposes
	public float maxScale;// for clamping purposes

	/// <summary>
	/// Step for one height or scale press, added after the value is rounded to one decimal place.
	/// </summary>
	public float adjustmentAmount;
    public Camera mainCam;
	public Material mainMaterial;
	public Material highlightedMaterial;

	[Space(10)]
	public GameObject pieceLeft; 
	public GameObject pieceRight;
	public GameObject pieceCenter; 

	public GameObject modLeft; 
	public GameObject modRight;
	public GameObject modCenter;

	public GameObject rotate; 
	public GameObject moveUp;
	public GameObject moveDown;
	public GameObject scaleUp; 
	public GameObject scaleDown;

	public GameObject save;
    public GameObject levelTitleSave;
    public GameObject checkPoint;
	public GameObject changeWorld;
    public GameObject saveMenu;
    public GameObject test;
    public GameObject warningMenu, warningClose;
    public GameObject finishWarning, finishWarningClose;
    /// <summary>
    /// Scene object of the selected piece; null until the first hit, and piece actions in OnClick
    /// and HoldingButton are skipped while it is null.
    /// </summary>
    GameObject current;
	PieceInfo currentInfo;
	int currentType;
	/// <summary>
	/// Selected modifier index, -1 for none; it is also the slot of modCam, so -1 places it one
	/// spacing left of the first modifier.
	/// </summary>
	int currentMod = -1;
    public LoadLevel levelLoader;
	public GameObject RcCar;
	public GameObject editorUI;
	public GameObject raceControls;
	public GameObject grid;
	public Restart restartScript;
    public float editorCamMoveSpeed;
    public Transform editorCameraMover;
	public InputField textInput;
    public Sprite testDrive, edit;
    public Image driveEditButton;

    //Selection
    public Transform pieceCam;
	public Transform modCam;
	public float displaySeperation;
	/// <summary>
	/// Recorded in Start so modifier previews are laid out from modCam's first position, wherever
	/// the camera has moved since.
	/// </summary>
	Vector3 modStartPos;

	//Mouse controls
	Vector2 mouseStart, mousePos, mouseSpeed;
	public float mouseDragSensitivity, clickCancelSensitivty, camMoveSensitivity;
	public float repeatDelay, repeatRate;
	/// <summary>
	/// canHitPiece is set back to true after each release, so a selection needs a release with no
	/// button press, long drag or open save menu before it.
	/// </summary>
	bool canMove, canHitPiece = true;

	//Grid
	public GameObject pieceGrid;
	public GameObject modGrid;
	public GameObject pieceBG;
	public LayerMask gridMask;

	/// <summary>
	/// Button being held, read by the repeating HoldingButton call.
	/// </summary>
	GameObject holdingButton;
	/// <summary>
	/// Set once a hold has repeated at least once, so the release that ends the hold does not also
	/// select a piece.
	/// </summary>
	bool holdingMouse;

	void Start()
	{
		// Piece previews are built once; modifier previews depend on the selection and are rebuilt
		// by instantiateModDisplays.
		instantiatePieceDisplays();
		modStartPos = modCam.position;
		pieceLeft.SetActive(false);
		modLeft.SetActive(false);
		modRight.SetActive(false);
        // The test button stores the camera position under "Cam" plus the level number before
        // reloading the scene; an empty string means nothing was stored.
        int currentLevel = PlayerPrefs.GetInt("CurrentLevel");
        string saveCamPos = PlayerPrefs.GetString("Cam" + currentLevel);
        if (saveCamPos != string.Empty)
        {
            saveCamPos = saveCamPos.Replace("(",string.Empty);
            saveCamPos = saveCamPos.Replace(")", string.Empty);
            // Stripping the parentheses leaves "x, y, z"; only x and z are used so the mover keeps
            // its own height, and float.Parse accepts the space before each number.
            string[] splitPos = saveCamPos.Split(',');
            // Vector3.ToString writes '.' decimals whatever the device's culture, so they are read
            // back the same way.
            editorCameraMover.position = new Vector3(float.Parse(splitPos[0], CultureInfo.InvariantCulture), editorCameraMover.position.y, float.Parse(splitPos[2], CultureInfo.InvariantCulture));
        }

            // Selects the piece under the screen centre after 0.2 seconds, using the same steps as
            // a tap in Update.
            Invoke("SelectStartPiece", 0.2f);
    }

    //===========================================================
    void SelectStartPiece()
    {
        // Casts from the screen centre up to 100 units; if nothing is hit the selection stays as
        // it was.
        Ray selecting = mainCam.ScreenPointToRay(new Vector2(Screen.width / 2, Screen.height / 2));
        RaycastHit hitInfo;
        if (Physics.Raycast(selecting, out hitInfo, 100))
        {
            if (current != null)
            {
                SetHightlights(false);
            }
            // The hit collider may be on the piece itself, on a child or on a grandchild, so
            // PieceInfo is looked for up to two parents up.
            if (hitInfo.collider.gameObject.GetComponent<PieceInfo>())
            {
                current = hitInfo.collider.gameObject;
            }
            else
            {
                current = hitInfo.collider.transform.parent.gameObject;

            }
            currentInfo = current.GetComponent<PieceInfo>();
            if (currentInfo == null)
            {
                current = hitInfo.collider.transform.parent.parent.gameObject;
                currentInfo = current.GetComponent<PieceInfo>();
            }
            currentType = currentInfo.pieceType;
            currentMod = currentInfo.modType;
            SetHightlights(true);
            // Moving the preview cameras by displaySeperation per index brings the selected type
            // and modifier into view; for example type 3 with a spacing of 20 puts pieceCam at x
            // 60.
            pieceCam.position = new Vector3(displaySeperation * currentType, pieceCam.position.y, pieceCam.position.z);
            modCam.position = new Vector3(displaySeperation * currentMod, modCam.position.y, modCam.position.z);
            instantiateModDisplays();
            pieceLeft.SetActive(true);
            pieceRight.SetActive(true);
            // Arrows are hidden at the ends of the type range, matching the clamp to 0 and
            // basePieces.Length - 1 in changePiece.
            if (currentType == 0)
            {
                pieceLeft.SetActive(false);
            }
            if (currentType == basePieces.Length - 1)
            {
                pieceRight.SetActive(false);
            }

        }
    }

    //displays
    void instantiatePieceDisplays()
	{
		for (int i = 0; i < basePieces.Length; i++)
		{
			// Strip preview: each type sits displaySeperation further right and 12 units ahead of
			// pieceCam, tilted for viewing, renamed and untagged so it does not keep the prefab's
			// name or tag.
			GameObject newDisplay = Instantiate(basePieces[i], pieceCam.position + Vector3.right * (displaySeperation * i) + Vector3.forward * 12, Quaternion.Euler(new Vector3(-45, 180, 0)));
			newDisplay.transform.parent = editorUI.transform;
            newDisplay.name = "displayPiece";
            newDisplay.tag = "Untagged";
			// Five per row: with i = 7, row is 1, so x is -56 + 7s - 5s = -56 + 2s and y is 52 -
			// s/1.5, where s is displaySeperation.
			int row = i / 5;
			GameObject newGrid = Instantiate(basePieces[i], pieceGrid.transform.position + Vector3.right * (-56 + displaySeperation * i - (displaySeperation * 5 * row)) + Vector3.forward * 20 + Vector3.up * (52 + displaySeperation / 1.5f* -row), Quaternion.Euler(new Vector3(-45, 180, 0)));
			newGrid.transform.parent = pieceGrid.transform;
            newGrid.name = "displayPiece";
            newGrid.tag = "Untagged";
			// Each grid cell gets a background named with its type index; Update parses that name
			// when the grid is tapped, so it must stay a plain integer.
			GameObject bg = Instantiate(pieceBG, newGrid.transform.position - Vector3.back * 6.8f, Quaternion.identity);
			bg.transform.parent = pieceGrid.transform;
			bg.name = i.ToString();
			bg.SetActive(true);
		}
	}

	void instantiateModDisplays()
	{
		// FindGameObjectsWithTag returns only active objects, so the grid is switched on first so
		// its old cells are found and destroyed along with the strip previews.
		modGrid.SetActive(true);
		GameObject[] preDelete = GameObject.FindGameObjectsWithTag("modDisplay");
		foreach (GameObject del in preDelete)
		{
			Destroy(del);
		}

		// Builds previews for the current type's modifiers; each is tagged modDisplay so the next
		// rebuild clears it.
		for (int j = 0; j < modifierPieces[currentType].modifiers.Length; j++)
		{
			int displayHeight = 0;
			// Type 20's strip previews are lowered by 6 units.
			if (currentType == 20)
			{
				displayHeight = -6;
			}
			GameObject newDisplay = Instantiate(modifierPieces[currentType].modifiers[j], modStartPos + new Vector3(displaySeperation * j, displayHeight, 30), Quaternion.Euler(new Vector3(-45, 180, 225)));
			newDisplay.transform.parent = editorUI.transform;
			newDisplay.tag = "modDisplay";

			// Slot 0 of the grid is the no-modifier cell, so modifier j goes in slot j + 1.
			int i = j + 1;
			float yPlane = displaySeperation / 1.5f;
			float Seporator = displaySeperation   ;
			float gridStartPos = -56;
			int numPerRow = 5;
			// Type 3 uses a denser grid: six per row, 0.9 spacing, rows s/1.8 apart, starting 6.9
			// further left.
			if (currentType == 3)
			{
				yPlane = displaySeperation / 1.8f;
					Seporator = displaySeperation * 0.9f ;
					numPerRow = 6;
				gridStartPos = -56 - 6.9f;
			}

			// Example with five per row: j = 4 gives i = 5 and row 1, so x is gridStartPos + 5s -
			// 5s, the first column of the second row.
			int row = i / numPerRow;
			// The no-modifier cell is built once, at slot 0, and named -1 so a tap on it maps to
			// currentMod -1.
			if (j == 0)
			{
				GameObject bg1 = Instantiate(pieceBG, modGrid.transform.position + Vector3.right * (gridStartPos + (Seporator * j) - (Seporator * numPerRow * row)) + Vector3.forward * 20 + Vector3.up * (52 + yPlane * -row), Quaternion.identity);
				bg1.transform.parent = modGrid.transform;
				bg1.name = "-1";
				bg1.tag = "modDisplay";
				bg1.SetActive(true);
			}
			GameObject newGrid = Instantiate(modifierPieces[currentType].modifiers[j], modGrid.transform.position + Vector3.right * (gridStartPos + (Seporator * i) - (Seporator * numPerRow * row)) + Vector3.forward * 20 + Vector3.up * (52 + yPlane * -row), Quaternion.Euler(new Vector3(-45, 180, 0)));
			newGrid.transform.parent = modGrid.transform;
			newGrid.name = "modPiece";
			newGrid.tag = "modDisplay";
		
			GameObject bg = Instantiate(pieceBG, newGrid.transform.position - Vector3.back * 6.8f, Quaternion.identity);
			bg.transform.parent = modGrid.transform;
			// The background is named with the modifier index j, not the slot i, so the parsed
			// name is the modifier index itself.
			bg.name = j.ToString();
			bg.SetActive(true);
			bg.tag = "modDisplay";
		}
		// Closed again so a rebuild after a selection change does not leave the grid open.
		modGrid.SetActive(false);
		modCam.position = new Vector3(displaySeperation * currentMod, modCam.position.y, modCam.position.z);
		modLeft.SetActive(true);
		modRight.SetActive(true);
		if (currentMod == -1)
		{
			modLeft.SetActive(false);
		}
		if (currentMod == modifierPieces[currentType].modifiers.Length - 1)
		{
			modRight.SetActive(false);
		}
		modGrid.SetActive(false);
	}

    //============================================================

    public void GridClick()
	{
		// Only logs; grid taps are handled by the raycast in Update.
		print("test");
	}

	public void OnClick(GameObject button)
	{
		// A click ends any hold repeat started by OnDown.
		CancelInvoke("HoldingButton");
		// Keeps the same mouse release from also selecting a piece in Update.
		canHitPiece = false;
        // Piece actions need a selection; world, save, warning and test buttons work without one.
        if (current != null)
        {

            if (button == pieceLeft)
            {
                changePiece(-1);
            }
            else if (button == pieceRight)
            {
                changePiece(1);
            }
            else if (button == pieceCenter)
            {
                modGrid.SetActive(false);
                pieceGrid.SetActive(!pieceGrid.activeSelf);
            }
            else if (button == modLeft)
            {
                changeModifier(-1);
            }
            else if (button == modRight)
            {
                changeModifier(1);
            }
            else if (button == modCenter)
            {
                // The modifier grid opens only when the type has at least one modifier, since both
                // arrows are hidden when -1 is the only choice.
                if (modLeft.activeSelf || modRight.activeSelf)
                {
                    pieceGrid.SetActive(false);
                    modGrid.SetActive(!modGrid.activeSelf);
                }
            }
            else if (button == rotate)
            {
                Rotate();
            }
            else if (button == moveUp)
            {
                changeHeight(1);
            }
            else if (button == moveDown)
            {
                changeHeight(-1);
            }
            else if (button == checkPoint)
            {
                // Toggles the checkpoint flag in the level data for this piece's number, then adds
                // or removes a child marker to match.
                levelLoader.thisLevel.levelPieces[currentInfo.number].isCheckpoint = !levelLoader.thisLevel.levelPieces[currentInfo.number].isCheckpoint;
                if (levelLoader.thisLevel.levelPieces[currentInfo.number].isCheckpoint)
                {
                    Vector3 pos = current.transform.position;
                    Vector3 rot = current.transform.eulerAngles;
                    GameObject cp = Instantiate(checkpointObject, pos, Quaternion.Euler(rot));
                    cp.transform.parent = current.transform;
                }
                else
                {
                    // Instantiate names a clone after its prefab plus "(Clone)", and this lookup
                    // relies on that name among current's direct children.
                    Destroy(current.transform.Find("CheckPoint(Clone)").gameObject);
                }

            }
            else if (button == scaleUp && currentInfo.mod != null)
            {
                changeScale(1);
            }
            else if (button == scaleDown && currentInfo.mod != null)
            {
                changeScale(-1);
            }
        }
        if (button == changeWorld)
        {
			// Wraps round: with three worlds, index 2 becomes 3, which exceeds 2, so it goes back
			// to 0.
			levelLoader.thisLevel.worldType ++;
			if (levelLoader.thisLevel.worldType > worldTypes.Length -1)
			{
				levelLoader.thisLevel.worldType = 0;
			}
			ChangeWorld();
		}
        else if(button == save)
        {
            pieceGrid.SetActive(false);
            modGrid.SetActive(false);
            // Searches the whole scene for an active checkpoint and finish clone; when both are
            // missing the checkpoint warning is the one shown.
            if (GameObject.Find("CheckPoint(Clone)") && GameObject.Find("Finish(Clone)"))
            {
                saveMenu.SetActive(true);
                textInput.text = levelLoader.thisLevel.title;
            }
            else if (!GameObject.Find("CheckPoint(Clone)"))
            {
                warningMenu.SetActive(true);
            }
            else
            {
                finishWarning.SetActive(true);
            }
        }
        else if (button == warningClose)
        {
            warningMenu.SetActive(false);
        }
        else if(button == finishWarningClose)
        {
            finishWarning.SetActive(false);
        }
        else if (button == levelTitleSave)
        {
            // These separator characters are removed from the title before saving.
            textInput.text = textInput.text.Replace(",", string.Empty);
            textInput.text = textInput.text.Replace(";", string.Empty);
            textInput.text = textInput.text.Replace(".", string.Empty);
            textInput.text = textInput.text.Replace("_", string.Empty);
            levelLoader.thisLevel.title = textInput.text;
         
            levelLoader.SaveLevel();
            saveMenu.SetActive(false);
        }
        else if (button == test)
        {
            // Saves before switching, in both directions.
            levelLoader.SaveLevel();

            // An active car means driving mode: the camera position is stored for Start to restore
            // and the scene is reloaded to return to editing.
            if (RcCar.activeSelf)
            {
                int currentLevel = PlayerPrefs.GetInt("CurrentLevel");
                PlayerPrefs.SetString("Cam" + currentLevel, editorCameraMover.position.ToString());
                SceneManager.LoadScene(SceneManager.GetActiveScene().name);
            }
            else if (!GameObject.Find("Finish(Clone)"))
            {
                finishWarning.SetActive(true);
            }
            else
            {
                // Enters driving mode: the button shows the edit sprite, the car is reset and
                // started, and the editor UI, grids and highlight are turned off.
                driveEditButton.sprite = edit;
                restartScript.ResetPositions();
                RcCar.SetActive(true);
                restartScript.OnClick();
                editorUI.SetActive(false);
                raceControls.SetActive(true);
                grid.SetActive(false);
                pieceGrid.SetActive(false);
                modGrid.SetActive(false);
                if (current != null)
                {
                    SetHightlights(false);
                }
            }

        }
    }

    public void OnDown(GameObject button)
	{
		canHitPiece = false;
		holdingButton = button;
		// After repeatDelay seconds HoldingButton repeats every repeatRate seconds until OnUp,
		// OnClick or an arrow reaching its limit cancels it.
		InvokeRepeating("HoldingButton", repeatDelay, repeatRate);
	}

	void HoldingButton()
	{
		// Marks the hold so its release is not treated as a tap on the scene.
		holdingMouse = true;
        if (current != null)
        {
            if (holdingButton == pieceLeft)
            {
                changePiece(-1);
            }
            else if (holdingButton == pieceRight)
            {
                changePiece(1);
            }
            else if (holdingButton == modLeft)
            {
                changeModifier(-1);
            }
            else if (holdingButton == modRight)
            {
                changeModifier(1);
            }
            else if (holdingButton == rotate)
            {
                Rotate();
            }
            else if (holdingButton == moveUp)
            {
                changeHeight(1);
            }
            else if (holdingButton == moveDown)
            {
                changeHeight(-1);
            }
            else if (holdingButton == scaleUp && currentInfo.mod != null)
            {
                changeScale(1);
            }
            else if (holdingButton == scaleDown && currentInfo.mod != null)
            {
                changeScale(-1);
            }
        }
	}

	public void OnUp()
	{
		holdingButton = null;
		CancelInvoke("HoldingButton");
	}

	void Update()
	{
		// An open save menu or a time scale other than 1 blocks selection on this frame's release.
		if (saveMenu.activeSelf || Time.timeScale != 1)
		{
			canHitPiece = false;
		}

		if (Input.GetMouseButtonDown(0))
		{
			mousePos = Input.mousePosition;
			mouseStart = Input.mousePosition;
		}

		if (Input.GetMouseButton(0))
		{
			// Drag speed is this frame's pointer movement times mouseDragSensitivity; the camera
			// starts moving once one frame exceeds camMoveSensitivity and keeps moving until
			// release.
			mouseSpeed = ((Vector2)Input.mousePosition - mousePos) * mouseDragSensitivity;

			mousePos = Input.mousePosition;

			if (mouseSpeed.magnitude > camMoveSensitivity)
			{
				canMove = true;
			}


		}

		if (Input.GetMouseButtonUp(0))
		{
			// A release more than clickCancelSensitivty pixels from the press point counts as a
			// drag, not a tap.
			if (Mathf.Abs(((Vector2)Input.mousePosition - mouseStart).magnitude) > clickCancelSensitivty)
			{
				canHitPiece = false;
			}
			mouseSpeed = Vector2.zero;
			canMove = false;
		}

		if (!RcCar.activeSelf && canMove)
		{
			// Only while editing: vertical pointer speed moves the mover along its local x,
			// negated, and horizontal speed along its local z.
			editorCameraMover.Translate(-mouseSpeed.y * editorCamMoveSpeed, 0, mouseSpeed.x * editorCamMoveSpeed);
		}

		// Clamped every frame, driving included, to -130 through 12 on world x and z.
		float posX = Mathf.Clamp(editorCameraMover.position.x, -130, 12);
		float posZ = Mathf.Clamp(editorCameraMover.position.z, -130, 12);
		editorCameraMover.position = new Vector3(posX,editorCameraMover.position.y,posZ);

		if (Input.GetMouseButtonUp(0))
		{
			// A tap selects only when no hold happened, nothing cancelled it, the car is off and
			// both grids are closed.
			if (!holdingMouse && canHitPiece && !RcCar.activeSelf && !pieceGrid.activeSelf && !modGrid.activeSelf)
			{
				Ray selecting = mainCam.ScreenPointToRay(Input.mousePosition);
				RaycastHit hitInfo;
				if (Physics.Raycast(selecting, out hitInfo, 100))
				{
					if (current != null)
					{
						SetHightlights(false);
					}
					if (hitInfo.collider.gameObject.GetComponent<PieceInfo>())
					{
						current = hitInfo.collider.gameObject;
					}
					else
					{
						current = hitInfo.collider.transform.parent.gameObject;

					}
					currentInfo = current.GetComponent<PieceInfo>();
					if (currentInfo == null)
					{
						current = hitInfo.collider.transform.parent.parent.gameObject;
						currentInfo = current.GetComponent<PieceInfo>();
					}
					currentType = currentInfo.pieceType;
					currentMod = currentInfo.modType;
					SetHightlights(true);
					pieceCam.position = new Vector3(displaySeperation * currentType, pieceCam.position.y, pieceCam.position.z);
					modCam.position = new Vector3(displaySeperation * currentMod, modCam.position.y, modCam.position.z);
					instantiateModDisplays();
					pieceLeft.SetActive(true);
					pieceRight.SetActive(true);
					if (currentType == 0)
					{
						pieceLeft.SetActive(false);
					}
					if (currentType == basePieces.Length - 1)
					{
						pieceRight.SetActive(false);
					}

				}
			}
			else if(pieceGrid.activeSelf || modGrid.activeSelf)
			{
				// Taps on either grid are cast through the Camera on pieceGrid and limited to
				// gridMask.
				Ray selecting = pieceGrid.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);
				RaycastHit hitInfo;
				if (Physics.Raycast(selecting, out hitInfo, 100, gridMask))
				{
					// The hit background's name is its index; tapping cell 7 while on type 4 gives
					// dif 3, and changePiece(3) moves to type 7.
					int val = int.Parse(hitInfo.collider.name);

					if (pieceGrid.activeSelf)
					{
						int dif = val - currentType;
						if (dif != 0)
							changePiece(dif);
                        pieceGrid.SetActive(false);
                    }
					else
					{
						// Runs even when dif is 0, which rebuilds the same modifier.
						int dif = val - currentMod;
						changeModifier(dif);
						modGrid.SetActive(false);
					}
				}else
				{
					// A tap that misses every cell closes the grids only in the top-left corner:
					// left of one eleventh of the width and above 85% of the height.
					if (Input.mousePosition.x < Screen.width / 11)
					{
						if (Input.mousePosition.y > Screen.height * 0.85f)
						{
							pieceGrid.SetActive(false);
							modGrid.SetActive(false);
						}
					}
				}
			}
			// Every release ends the hold state and re-enables selection for the next tap.
			holdingMouse = false;
			canHitPiece = true;
		}
	}

	//============================================================

	void SetHightlights(bool on)
	{
		// GetComponentsInChildren includes current itself, and every transform it returns is
		// expected to carry a MeshRenderer.
		if (on)
		{
			current.GetComponent<MeshRenderer>().material = highlightedMaterial;
			foreach (Transform child in current.GetComponentsInChildren<Transform>())
			{
				child.GetComponent<MeshRenderer>().material = highlightedMaterial;
			}
		}
		else
		{
			current.GetComponent<MeshRenderer>().material = mainMaterial;
			foreach (Transform child in current.GetComponentsInChildren<Transform>())
			{
				child.GetComponent<MeshRenderer>().material = mainMaterial;
			}
		}
	}
	/// <summary>
	/// Applies the highlighted material to current and its descendants; changeHeight calls it 0.05
	/// seconds after each height change.
	/// </summary>
	void HeightHighlights()
	{
		current.GetComponent<MeshRenderer>().material = highlightedMaterial;
		foreach (Transform child in current.GetComponentsInChildren<Transform>())
		{
			child.GetComponent<MeshRenderer>().material = highlightedMaterial;
		}
	}

    //============================================================
    void changePiece(int direction)
	{
		// Replaces the selected object with a new instance of the chosen type, keeping its number,
		// position and rotation so it maps to the same levelPieces entry; children of the old
		// object, such as a modifier or checkpoint marker, are destroyed with it.
		int pieceNumber = currentInfo.number;
		int pieceTypePre = currentType;
		currentType += direction;
		// Clamped, so from type 1 with direction -3 the result is 0; a grid tap can pass any
		// difference.
		currentType = Mathf.Clamp(currentType, 0, basePieces.Length - 1);
		// The modifier resets to none only when the type actually changes, since each type has its
		// own modifier set.
		if (pieceTypePre != currentType)
		{
			currentMod = -1;
		}
		Vector3 pos = current.transform.position;
		Vector3 rot = current.transform.eulerAngles;
		Destroy(current);
		current = Instantiate(basePieces[currentType], pos, Quaternion.Euler(rot));
		current.GetComponent<MeshRenderer>().material = highlightedMaterial;
		currentInfo = current.GetComponent<PieceInfo>();
		currentInfo.pieceType = currentType;
		currentInfo.number = pieceNumber;
		currentInfo.modType = currentMod;
		// Each new piece gets a fresh height extender, turned 270 degrees about x and parented to
		// it.
		currentInfo.heightExtender = Instantiate(heightPiece, pos, Quaternion.Euler(Vector3.right * 270));
		currentInfo.heightExtender.transform.parent = current.transform;
		// A height change of 0 only rounds the height to one decimal, clamps it and records the
		// piece.
		changeHeight(0);
		updateInfo();
		pieceCam.position = new Vector3(displaySeperation * currentType, pieceCam.position.y, pieceCam.position.z);
		pieceLeft.SetActive(true);
		pieceRight.SetActive(true);
		if (currentType == 0)
		{
			pieceLeft.SetActive(false);
			// Ends a held arrow once it reaches either end of the range.
			OnUp();
		}
		if (currentType == basePieces.Length - 1)
		{
			pieceRight.SetActive(false);
			OnUp();
		}

		// Rebuilds the checkpoint marker from the level data, as the old one went with the old
		// piece.
		if (levelLoader.thisLevel.levelPieces[currentInfo.number].isCheckpoint)
		{
			GameObject cp = Instantiate(checkpointObject, pos, Quaternion.Euler(rot));
			cp.transform.parent = current.transform;
		}
		instantiateModDisplays();
	}

	void changeModifier(int direction)
	{
		// previousScale carries the old modifier's z scale over to the new one, or 1 if there was
		// none.
		float previousScale = 1;
		currentMod += direction;
		// Clamped to -1 through the last modifier index; a type with no modifiers allows only -1.
		currentMod = Mathf.Clamp(currentMod, -1, modifierPieces[currentType].modifiers.Length - 1);
		currentInfo.modType = currentMod;
		if (currentInfo.mod != null)
		{
			// Destroy takes effect at the end of the frame, so the old modifier's scale can still
			// be read right after the call.
			Destroy(currentInfo.mod);
			previousScale = currentInfo.mod.transform.localScale.z;
		}
		if (currentMod > -1)
		{
			Vector3 pos = current.transform.position;
			Vector3 rot = current.transform.eulerAngles;
			GameObject newMod = Instantiate(modifierPieces[currentType].modifiers[currentMod], pos, Quaternion.Euler(rot));
			newMod.transform.parent = current.transform;
			currentInfo.mod = newMod;
			Vector3 preScale = currentInfo.mod.transform.localScale;
			currentInfo.mod.transform.localScale = new Vector3(preScale.x, preScale.y, previousScale);
		}
		modLeft.SetActive(true);
		modRight.SetActive(true);

		if (currentMod == -1)
		{
			modLeft.SetActive(false);
			OnUp();
		}

		if (currentMod == modifierPieces[currentType].modifiers.Length - 1)
		{
			modRight.SetActive(false);
			OnUp();
		}
		updateInfo();
		modCam.position = new Vector3(displaySeperation * currentMod, modCam.position.y, modCam.position.z);
		SetHightlights(true);

	}

	void Rotate() // rotate the piece clock wise
	{
		// Quarter turns about y; updateInfo rounds the resulting angle to a whole degree.
		current.transform.eulerAngles += Vector3.up * 90;
		updateInfo();
	}

	void changeHeight(int direction)
	{
		// Rounds to one decimal before stepping: y = 2.34 becomes 23.4, then 23, then 2.3, then
		// adjustmentAmount * direction is added and the result clamped to minHeight..maxHeight.
		float pos = current.transform.position.y;
		pos *= 10;
		pos = Mathf.RoundToInt(pos);
		pos /= 10;
		pos += (adjustmentAmount * direction);
		pos = Mathf.Clamp(pos, minHeight, maxHeight);
		Vector3 prePos = current.transform.position;
		current.transform.position = new Vector3(prePos.x, pos, prePos.z);
		Invoke("HeightHighlights", 0.05f);
		updateInfo();
	}

	void changeScale(int direction)
	{
		// Same rounding as changeHeight, on the modifier's z scale, clamped to 0.5..maxScale; x
		// and y scale are kept, and callers check that a modifier exists.
		float scale = currentInfo.mod.transform.localScale.z;
		scale *= 10;
		scale = Mathf.RoundToInt(scale);
		scale /= 10;
		scale += (adjustmentAmount * direction);
		scale = Mathf.Clamp(scale, 0.5f, maxScale);
		Vector3 preScale = currentInfo.mod.transform.localScale;
		currentInfo.mod.transform.localScale = new Vector3(preScale.x, preScale.y, scale);
		updateInfo();

	}

    //==================================================================

    void ChangeWorld()
    {
        // Hides every world, shows the one at worldType, then saves so the choice is stored.
        foreach (GameObject world in worldTypes)
        {
            world.SetActive(false);
        }
		worldTypes[levelLoader.thisLevel.worldType].SetActive(true);
        levelLoader.SaveLevel();

    }

    void updateInfo()
	{
		// Writes the selection into its level entry at currentInfo.number; scale is written only
		// when a modifier is fitted, so an entry without one keeps its earlier scale.
		levelLoader.thisLevel.levelPieces[currentInfo.number].basePiece = currentType;
		levelLoader.thisLevel.levelPieces[currentInfo.number].modifier = currentMod;
		levelLoader.thisLevel.levelPieces[currentInfo.number].rotation = Mathf.RoundToInt(current.transform.eulerAngles.y);
		levelLoader.thisLevel.levelPieces[currentInfo.number].height = current.transform.position.y;
		if (currentMod > -1)
		{
			levelLoader.thisLevel.levelPieces[currentInfo.number].scale = currentInfo.mod.transform.localScale.z;
		}
	}

}

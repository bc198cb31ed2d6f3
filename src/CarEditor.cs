/*
 * Runs a vehicle garage screen in which each owned vehicle's chassis, body, spoiler, rim, colours
 * and decals live in PlayerPrefs under keys prefixed with the vehicle index. Start, OnClick and
 * the purchase methods load those keys into the current* fields, and SetStuff applies them to
 * meshes and materials, writing part choices back only while the locked overlay is hidden. In edit
 * mode Update calls EditMode each frame, which turns mouse drags into camera rotation or a
 * sideways swipe of a strip of spawned part previews, snapping to the nearest item and re-applying
 * it. Decals are held in three parallel lists that are serialised into one string per vehicle and
 * handed to texCombiner to build the body texture. parseDecals must refill those lists before
 * SetStuff or SetAllDecalIcons reads them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.UI;

public class CarEditor : MonoBehaviour {

	public MeshFilter bodyMesh;
	public MeshFilter spoilerMesh;
	public MeshFilter[] rimFilters;
	public GameObject[] rcTypes;
	public string[] typeTitles;

	public CarParts carParts;

	public GameObject editControls;

	public GameObject bodyLeft;
	public GameObject bodyRight;
	public GameObject typeLeft;
	public GameObject typeRight;

	public GameObject back;
	public GameObject play;

	public GameObject bodyPicker;
	public GameObject rimPicker;

	public GameObject editButton;
	public GameObject editCam;

	public GameObject lockedOverlay;
	public GameObject buyColor;
	public GameObject buyDecal;

	public GameObject coinsMenu;

	public GameObject newVehicleMenu;
	public GameObject newTypeLeft;
	public GameObject newTypeRight;
	public GameObject newTypeOkay;

	public Camera UICam;

	public MainMenu menuScript;

	/// <summary>
	/// Index of the vehicle being shown, used as the prefix of every per-vehicle key; for example,
	/// 2 reads "2bodyType" and "2decalType".
	/// </summary>
	int currentCar;

	/// <summary>
	/// Indices into carParts.bodies, the chassis set in rcTypes, carParts.spoilers and
	/// carParts.rims; they may hold an unbought preview until SetSelection or EditModeSet reloads
	/// them from PlayerPrefs.
	/// </summary>
	int currentBody;
	int currentChassis;
	int currentSpoiler;
	int currentRim;

	/// <summary>
	/// Group index into carParts.decals and texture index within that group for the decal under the
	/// strip.
	/// </summary>
	int currentDecalGroup;
	int currentDecal;

	/// <summary>
	/// When true, the next SetStuff rewrites the saved decal string and rebuilds the texture; it
	/// starts true so the SetStuff in Start pushes the parsed decals once.
	/// </summary>
	bool decalsChanged = true;
	/// <summary>
	/// Parallel lists in which entry i is a decal group, a texture index within that group and its
	/// RGB tint; every add and remove must touch all three at the same index.
	/// </summary>
	public List<int> groups;
	public List<int> decals;
	public List<Vector3> decalColors;

	public ColorPicker carColorPicker;
	public ColorPicker rimColorPicker;
	public Material carColor;
	public Material rimColor;
	public Material spoilerColor;

	public Text carType;
	public Text coins;
	public Text gems;
	public Text gemCost;

	public Transform car;

	Quaternion startRot;
	bool editMode;
	public float editCamRotate;

	public float camMomentum;
	public float swipeSpeed;
	public float swipeMomentum;
	public float swipeMagnet;
	public float magnetStrength;

	public Transform wheelPos;

	public Transform spoilerPos;

	public Transform bodyPos;
	public Transform decalPos;

	public GameObject bodyButton;
	public GameObject wheelButton;
	public GameObject spoilerButton;
	public GameObject decalButton;

	public GameObject editBack;

	public GameObject groupItem;
	public GameObject decalItem;
	public GameObject decalBG;

	public Sprite normal;
	public Sprite selected;

	public Transform bodiesParent;
	public Transform rimsParent;
	public Transform spoilersParent;

	public Transform decalsParent;
	public Transform groupsParent;
	public Transform decalListParent;

	public float itemSepDis;

	public CombineTextures texCombiner;
	/// <summary>
	/// Cleared by ColorChange so that dragging on a colour picker does not also rotate or swipe;
	/// EditMode sets it back at the end of each pass.
	/// </summary>
	bool canRotate;
	float mouseOld;

	/// <summary>
	/// Per-frame rotation and swipe velocities set from the drag delta, decaying toward zero once
	/// the drag stops.
	/// </summary>
	float wantedRot;
	float wantedSwipe;
	/// <summary>
	/// Mouse x at press time; the Buy methods compare it with the release position to ignore taps
	/// that end a swipe.
	/// </summary>
	float mouseStart;

	/// <summary>
	/// Image of the highlighted part button, turned back to white when another button is picked.
	/// </summary>
	Image currentSelection;

	/// <summary>
	/// Part button currently being edited; ColorChange, BuyColor and BuyPart branch on it.
	/// </summary>
	[HideInInspector]
	public GameObject cGO;

	public GameObject selectCoinsMenu;
	/// <summary>
	/// Set when the current decal was toggled by a click and saved, so the next move or back step
	/// skips the PreviewDecal call that would otherwise toggle it a second time.
	/// </summary>
	bool removed;

	public GameObject removeDecalsButton;

	/// <summary>
	/// Counts RemoveDecals presses; the decals are cleared only on the second one.
	/// </summary>
	int hit;

	public Transform shareText;
	public SharingSystem share;
	public GameObject screenShotCam;

	void Start () {

		// GetInt returns 0 for a missing key, so this seeding runs only on a first launch and
		// writes starting parts, owned flags and colours for vehicle slots 0 to 3, plus starting
		// currency.
		if(PlayerPrefs.GetInt("FirstPlay") == 0)
		{
			PlayerPrefs.SetInt("OwnedVehicles", 3);

			PlayerPrefs.SetInt(0+"chassisType", 0);
			PlayerPrefs.SetInt(1 + "chassisType", 1);
			PlayerPrefs.SetInt(2 + "chassisType", 2);
			PlayerPrefs.SetInt(3 + "chassisType", 3);

			PlayerPrefs.SetInt(0+"bodyType", 0);
			PlayerPrefs.SetInt(1 + "bodyType", 20);
			PlayerPrefs.SetInt(2 + "bodyType", 9);
			PlayerPrefs.SetInt(3 + "bodyType", 21);


			PlayerPrefs.SetInt("body"+ 0, 1);
			PlayerPrefs.SetInt("body" + 20, 1);
			PlayerPrefs.SetInt("body" + 9, 1);
			PlayerPrefs.SetInt("body" + 21, 1);


			PlayerPrefs.SetInt(0+"spoilerType", 1);
			PlayerPrefs.SetInt(1 + "spoilerType", 10);


			PlayerPrefs.SetInt("spoiler"+ 0, 1);
			PlayerPrefs.SetInt("spoiler" + 1, 1);
			PlayerPrefs.SetInt("spoiler" + 10, 1);


			PlayerPrefs.SetInt(0+"rimType", 0);
			PlayerPrefs.SetInt(1 + "rimType", 16);
			PlayerPrefs.SetInt(2 + "rimType", 8);
			PlayerPrefs.SetInt(3 + "rimType", 1);


			PlayerPrefs.SetInt("rim"+ 0, 1);
			PlayerPrefs.SetInt("rim" + 16, 1);
			PlayerPrefs.SetInt("rim" + 8, 1);
			PlayerPrefs.SetInt("rim" + 1, 1);


			// Colours are stored as "r,g,b" strings in the form StringToCol reads.
			PlayerPrefs.SetString(0+"bodyColor","0.85,0.42,0");
			PlayerPrefs.SetString(1 + "bodyColor","0.38,0,0");
			PlayerPrefs.SetString(2 + "bodyColor","0.1,0.1,0.1");
			PlayerPrefs.SetString(3 + "bodyColor","0,0.12,0.58");

			PlayerPrefs.SetString(1 + "spoilerColor","0.1,0.1,0.1");

			PlayerPrefs.SetInt("FirstPlay",1);


			PlayerPrefs.SetInt("Coins",600);
			PlayerPrefs.SetInt("Gems",12);
		}

		coins.text = PlayerPrefs.GetInt("Coins").ToString();
		gems.text = PlayerPrefs.GetInt("Gems").ToString();

		startRot = car.rotation;
		// A missing currentCar key gives 0, the first vehicle.
		currentCar = PlayerPrefs.GetInt("currentCar");
		currentChassis = PlayerPrefs.GetInt(currentCar + "chassisType");
		currentBody = PlayerPrefs.GetInt(currentCar + "bodyType");
		currentSpoiler = PlayerPrefs.GetInt(currentCar + "spoilerType");
		currentRim = PlayerPrefs.GetInt(currentCar + "rimType");
	


		// The decal lists must be filled before SetStuff serialises and renders them.
		parseDecals();

		SetStuff();
	}

	void Update () {

		if(editMode)
		{

			EditMode();

		}
		else{
			// Outside edit mode the car is held at the rotation it had at Start.
			car.rotation = startRot;
		}
	}

	public void ColorChange(Color color)
	{
		// Only fully opaque colours are applied; any other alpha leaves the materials unchanged.
		if(color.a == 1)
		{
			if(cGO == wheelButton)
			{
				rimColor.color = color;
			}
			else if(cGO == bodyButton)
			{
				carColor.color = color;
			}
			else if(cGO == spoilerButton)
			{
				spoilerColor.color = color;
			}
			else if(cGO == decalButton)
			{
				// The decal tint lives in the car material's _Color2 slot, which SetStuff also
				// loads from the "decalColor" key.
				carColor.SetColor("_Color2", color);
				for(int i = 0; i < decals.Count; i++)
				{
					// Only the list entry for the decal under the strip takes the new tint, and
					// only if the colour really changed.
					if(decals[i] == currentDecal && groups[i] == currentDecalGroup)
					{
						Vector3 decalCol = new Vector3(color.r,color.g,color.b);
						if(decalCol != decalColors[i])
						{
							decalColors[i] = new Vector3(color.r, color.g, color.b);
							// A decal counts as owned when its "group,decal," pair is in the saved
							// string, either after a comma or at the start; for group 1, decal 2
							// that is ",1,2," or a leading "1,2,". Owned decals are saved through
							// SetStuff, while unowned previews only rebuild the texture.
							if(PlayerPrefs.GetString(currentCar + "decalType").Contains("," + currentDecalGroup + "," + currentDecal + ",") || PlayerPrefs.GetString(currentCar + "decalType").StartsWith(currentDecalGroup + "," + currentDecal + ",") )
							{
								decalsChanged = true;
								SetStuff();
							}
							else
							{
								texCombiner.SetTextures();
							}
						}
					}
				}
				if(PlayerPrefs.GetString(currentCar + "decalType").Contains("," + currentDecalGroup + "," + currentDecal + ",") || PlayerPrefs.GetString(currentCar + "decalType").StartsWith(currentDecalGroup + "," + currentDecal + ",") )
					PlayerPrefs.SetString(currentCar + "decalColor",ColToString(color));
			}
				
		}

		// Blocks drag input in EditMode until it next runs, so moving the picker does not turn the
		// car.
		canRotate = false;

	}

	public void BuyColor()
	{

		// Fraction of the screen width moved since the press; on a 1000-pixel-wide screen a
		// 30-pixel drag gives 0.03, which exceeds 0.02 and cancels the purchase as a swipe.
		float swipe = (mouseStart - Input.mousePosition.x)/Screen.width;

		if(Mathf.Abs(swipe) > 0.02f )
		{

			return;

		}

		// Paint costs 100 coins. The material already shows the colour from ColorChange, so buying
		// only stores it for the selected part.
		if(PlayerPrefs.GetInt("Coins") >= 100)
		{

			if(cGO == wheelButton)
			{
				PlayerPrefs.SetString(currentCar + "rimColor",ColToString(rimColor.color));
				
			}
			else if(cGO == bodyButton)
			{
				PlayerPrefs.SetString(currentCar + "bodyColor",ColToString(carColor.color));
				
			}
			else if(cGO == spoilerButton)
			{
				PlayerPrefs.SetString(currentCar + "spoilerColor",ColToString(spoilerColor.color));
			}

			buyColor.SetActive(false);
			PlayerPrefs.SetInt("Coins", PlayerPrefs.GetInt("Coins") - 100);
			coins.text = PlayerPrefs.GetInt("Coins").ToString();

			Analytics.instance.UpdateValue("Bought Paint");

			// Random.Range with integers excludes the upper bound, so this is a 1-in-5 chance of
			// pulsing the share prompt.
			if(Random.Range(0,5) == 3)
			{
					StartCoroutine(ShowMessage());
			}

		}
		else
		{
			coinsMenu.SetActive(true);
		}
	}

	public void BuyDecal()
	{

		float swipe = (mouseStart - Input.mousePosition.x)/Screen.width;

		if(Mathf.Abs(swipe) > 0.02f )
		{

			return;

		}
		
		if(PlayerPrefs.GetInt("Coins") >= 100)
		{
			
			// AddDecal sets decalsChanged when PreviewDecal adds the previewed entry to the lists,
			// so this SetStuff writes that entry into the saved decal string, which marks it as
			// owned.
			SetStuff();

			PlayerPrefs.SetInt("Coins", PlayerPrefs.GetInt("Coins") - 100);
			coins.text = PlayerPrefs.GetInt("Coins").ToString();
			buyDecal.SetActive(false);
			// Turns on the owned icon of the bought item in the open decal list.
			decalListParent.GetChild(0).GetChild(currentDecal).GetChild(0).gameObject.SetActive(true);

			Analytics.instance.UpdateValue("Bought Decal");

			if(Random.Range(0,5) == 3)
			{
				StartCoroutine(ShowMessage());
			}
			
		}
		else
		{
			coinsMenu.SetActive(true);
		}
	}

	public void BuyPart()
	{
		float swipe = (mouseStart - Input.mousePosition.x)/Screen.width;

		if(Mathf.Abs(swipe) > 0.02f )
		{
			
			return;
			
		}

		// Drawn before the gem check, so the prompt can appear even when the purchase falls
		// through to the coins menu.
		if(Random.Range(0,5) == 3)
		{
			StartCoroutine(ShowMessage());
		}

		// Body costs 5 gems, rims and spoilers 2 each, matching the gemCost text set in
		// SetSelection.
		if(cGO == bodyButton && PlayerPrefs.GetInt("Gems") >= 5)
		{
			PlayerPrefs.SetInt("body" + currentBody, 1);
			PlayerPrefs.SetInt("Gems", PlayerPrefs.GetInt("Gems") - 5);
			gems.text = PlayerPrefs.GetInt("Gems").ToString();
			// The overlay is hidden before SetStuff because SetStuff saves part indices only while
			// it is inactive.
			lockedOverlay.SetActive(false);
			SetStuff();

			Analytics.instance.UpdateValue("Bought Body");

		}
		else if(cGO == wheelButton && PlayerPrefs.GetInt("Gems") >= 2)
		{
			PlayerPrefs.SetInt("rim" + currentRim, 1);
			PlayerPrefs.SetInt("Gems", PlayerPrefs.GetInt("Gems") - 2);
			gems.text = PlayerPrefs.GetInt("Gems").ToString();
			lockedOverlay.SetActive(false);
			SetStuff();

			Analytics.instance.UpdateValue("Bought Rim");

		}
		else if(cGO == spoilerButton && PlayerPrefs.GetInt("Gems") >= 2)
		{
			PlayerPrefs.SetInt("spoiler" + currentSpoiler, 1);
			PlayerPrefs.SetInt("Gems", PlayerPrefs.GetInt("Gems") - 2);
			gems.text = PlayerPrefs.GetInt("Gems").ToString();
			lockedOverlay.SetActive(false);
			SetStuff();

			Analytics.instance.UpdateValue("Bought Spoiler");
		}
		else
		{
			coinsMenu.SetActive(true);
		}
	}

	void EditMode()
	{


		// The wheel anchor is looked up again by name when it is missing or its grandparent is
		// inactive, for example after the chassis changes; GameObject.Find only returns active
		// objects.
		if(wheelPos == null || !wheelPos.parent.parent.gameObject.activeSelf)
		{
			wheelPos = GameObject.Find("TireFR").transform;
		}

		// Eases the car toward 270 degrees about x at a rate scaled by frame time.
		car.rotation = Quaternion.Lerp(car.rotation, Quaternion.Euler(Vector3.right * 270), Time.deltaTime * 15);
		bodyButton.transform.position = bodyPos.position;
		decalButton.transform.position = decalPos.position;
		wheelButton.transform.position = wheelPos.position + Vector3.forward * 0.07f;
		spoilerButton.transform.position = spoilerPos.position + Vector3.up * 0.2f;

		// b maps the camera yaw to 0..1, falling from 1 at 0 degrees to 0 at 180 and rising back
		// toward 1 near 360; at 90 degrees b is 0.5, giving body, wheel and spoiler button angles
		// of 315, 135 and -45.
		float a = editCam.transform.eulerAngles.y % 180;

		float b = a / 180;

		if(editCam.transform.eulerAngles.y < 180)
		{
			b = 1 - b;
		}

		bodyButton.transform.localEulerAngles = Vector3.forward * (270 + 90 * b);
		wheelButton.transform.localEulerAngles = Vector3.forward * (180 - 90 * b);
		spoilerButton.transform.localEulerAngles = Vector3.forward * (-90 * b);


		bool holding = false;

		if(Input.GetMouseButtonDown(0))
		{
			// mouseOld holds the previous frame's x, so the drag below yields a per-frame delta.
			mouseOld = Input.mousePosition.x;
			mouseStart = mouseOld;
		}

		if(Input.GetMouseButton(0) && canRotate)
		{

			// Drags above 1/2.5 of the screen height, counted from the bottom, rotate the camera;
			// lower drags swipe the part strip.
			if(Input.mousePosition.y > Screen.height/2.5f)
				wantedRot = (mouseOld - Input.mousePosition.x) * editCamRotate;
			else
				wantedSwipe = (mouseOld - Input.mousePosition.x) * swipeSpeed;

			holding = true;
		}

		// Without input these lerps shrink each velocity every frame, giving the rotation and
		// swipe their coasting momentum.
		wantedRot = Mathf.Lerp(wantedRot,0, Time.deltaTime * camMomentum);
		wantedSwipe = Mathf.Lerp(wantedSwipe,0, Time.deltaTime * swipeMomentum);

		editCam.transform.Rotate(Vector3.up * wantedRot);



		if(bodiesParent.gameObject.activeSelf)
		{
			bodiesParent.localPosition += Vector3.right * wantedSwipe;

			// Items sit at multiples of -itemSepDis, so the nearest index is the rounded negated
			// offset; with itemSepDis 0.5 and x at -1.3 this gives 2.6, which rounds to 3.
			int tempBody = Mathf.RoundToInt(-bodiesParent.localPosition.x/itemSepDis);

			if(tempBody != currentBody)
			{
				// Clamped to the array bounds, so swiping past either end keeps the first or last
				// part.
				currentBody = Mathf.Clamp(tempBody, 0, carParts.bodies.Length - 1);

				if(PlayerPrefs.GetInt("body" + currentBody) != 1)
				{
					lockedOverlay.SetActive(true);
				}
				else
				{
					lockedOverlay.SetActive(false);
				}

				// With the overlay shown, this SetStuff displays the locked part without saving
				// it.
				SetStuff();
			}

			// Once the swipe has slowed below swipeMagnet and the mouse is up, the strip is pulled
			// toward the exact slot of the chosen item.
			if( Mathf.Abs(wantedSwipe) < swipeMagnet && !holding)
			{
				wantedSwipe = 0;
				Vector3 currentPos = bodiesParent.localPosition;
				bodiesParent.localPosition = Vector3.Lerp(bodiesParent.localPosition,new Vector3(-itemSepDis * currentBody, currentPos.y, currentPos.z), Time.deltaTime * magnetStrength);

			}
		}
		else if(rimsParent.gameObject.activeSelf)
		{
			rimsParent.localPosition += Vector3.right * wantedSwipe;
			
			int tempRim = Mathf.RoundToInt(-rimsParent.localPosition.x/itemSepDis);
			
			if(tempRim != currentRim)
			{
				currentRim = Mathf.Clamp(tempRim, 0, carParts.rims.Length - 1);

				if(PlayerPrefs.GetInt("rim" + currentRim) != 1)
				{
					lockedOverlay.SetActive(true);
				}
				else
				{
					lockedOverlay.SetActive(false);
				}

				SetStuff();
			}
			
			if( Mathf.Abs(wantedSwipe) < swipeMagnet && !holding)
			{
				wantedSwipe = 0;
				Vector3 currentPos = rimsParent.localPosition;
				rimsParent.localPosition = Vector3.Lerp(rimsParent.localPosition,new Vector3(-itemSepDis * currentRim, currentPos.y, currentPos.z), Time.deltaTime * magnetStrength);
				
			}
		}
		else if(spoilersParent.gameObject.activeSelf)
		{
			spoilersParent.localPosition += Vector3.right * wantedSwipe;
			
			int tempSpoiler = Mathf.RoundToInt(-spoilersParent.localPosition.x/itemSepDis);
			
			if(tempSpoiler != currentSpoiler)
			{
				currentSpoiler = Mathf.Clamp(tempSpoiler, 0, carParts.spoilers.Length - 1);

				if(PlayerPrefs.GetInt("spoiler" + currentSpoiler) != 1)
				{

					lockedOverlay.SetActive(true);

				}
				else
				{
					lockedOverlay.SetActive(false);
				}

				SetStuff();
			}
			
			if( Mathf.Abs(wantedSwipe) < swipeMagnet && !holding)
			{
				wantedSwipe = 0;
				Vector3 currentPos = spoilersParent.localPosition;
				spoilersParent.localPosition = Vector3.Lerp(spoilersParent.localPosition, new Vector3(-itemSepDis * currentSpoiler, currentPos.y, currentPos.z), Time.deltaTime * magnetStrength);
				
			}
		}
		else if(decalsParent.gameObject.activeSelf)
		{
			decalsParent.localPosition += Vector3.right * wantedSwipe;

			int tempDecal = Mathf.RoundToInt(-decalsParent.localPosition.x/itemSepDis);

			// In group view the strip selects a group; in list view the strip still starts at the
			// group's offset, so the decal index is the strip index minus the group. For example,
			// with group 2 and the strip at index 3, the decal is 1.
			if(groupsParent.gameObject.activeSelf)
			{
				currentDecalGroup = Mathf.Clamp(tempDecal, 0, carParts.decals.Length - 1);
			}
			else if(tempDecal - currentDecalGroup != currentDecal)
			{

				// The first PreviewDecal removes the old unbought preview and the second adds the
				// new one; the first is skipped when the old decal was already toggled by a click.
				if(!removed)
					PreviewDecal();

				currentDecal = Mathf.Clamp(tempDecal - currentDecalGroup, 0, carParts.decals[currentDecalGroup].textures.Length - 1);
				
				PreviewDecal();
				
				removed = false;
			}

			if( Mathf.Abs(wantedSwipe) < swipeMagnet && !holding)
			{
				wantedSwipe = 0;
				Vector3 currentPos = decalsParent.localPosition;

				if(groupsParent.gameObject.activeSelf)
					decalsParent.localPosition = Vector3.Lerp(decalsParent.localPosition,new Vector3(-itemSepDis * currentDecalGroup, currentPos.y, currentPos.z), Time.deltaTime * magnetStrength);
				else
					decalsParent.localPosition = Vector3.Lerp(decalsParent.localPosition, new Vector3(-itemSepDis * (currentDecalGroup + currentDecal), currentPos.y, currentPos.z), Time.deltaTime * magnetStrength);
				
			}
		}

		// Stored after all use this frame, so the next frame's delta covers one frame only.
		mouseOld = Input.mousePosition.x;

		canRotate = true;

	}

	string ColToString(Color color)
	{
		// Invariant culture keeps the decimal point a '.', so it cannot clash with the ','
		// separators.
		string result = color.r.ToString(CultureInfo.InvariantCulture) + "," + color.g.ToString(CultureInfo.InvariantCulture) + "," + color.b.ToString(CultureInfo.InvariantCulture);

		return result;
	}

	Color StringToCol(string str)
	{
		Color result = Color.white;

		// A missing key reads as an empty string, so parts with no stored colour render white.
		if(str != string.Empty)
		{
			string[] cols = str.Split(',');
			
			result = new Color(float.Parse(cols[0], CultureInfo.InvariantCulture), float.Parse(cols[1], CultureInfo.InvariantCulture), float.Parse(cols[2], CultureInfo.InvariantCulture), 1);
		}

		return result;
	}

	public void OnClickEditor(GameObject button)
	{
		if(button == bodyLeft)
		{
			currentBody--;
			currentBody = Mathf.Clamp(currentBody, 0, carParts.bodies.Length - 1);
			SetStuff();
		}
		else if(button == bodyRight)
		{
			currentBody++;
			currentBody = Mathf.Clamp(currentBody, 0, carParts.bodies.Length - 1);
			SetStuff();
		}
		else if(button == bodyButton)
		{
			SetSelection(bodyButton);
		}
		else if(button == wheelButton)
		{
			SetSelection(wheelButton);
		}
		else if(button == spoilerButton)
		{
			SetSelection(spoilerButton);
		}
		else if(button == decalButton)
		{
			SetSelection(decalButton);
		}
		else if(button == editBack)
		{
			// Back first closes the coins menu, then leaves a decal list for the group view, and
			// leaves edit mode only from the group view.
			if(coinsMenu.activeSelf)
			{
				coinsMenu.SetActive(false);
			}
			else if(groupsParent.gameObject.activeSelf)
				EditModeSet(false);
			else
				DecalBack();
		}
	}

	void SetSelection(GameObject select)
	{
		// groupsParent is inactive while a decal list is open, so that list is closed first.
		if(!groupsParent.gameObject.activeSelf)
		{
			DecalBack();
		}


		//Set everything to original state
		rimColor.color = StringToCol(PlayerPrefs.GetString(currentCar + "rimColor"));
		carColor.color = StringToCol(PlayerPrefs.GetString(currentCar + "bodyColor"));
		spoilerColor.color = StringToCol(PlayerPrefs.GetString(currentCar + "spoilerColor"));

		currentBody = PlayerPrefs.GetInt(currentCar + "bodyType");
		currentSpoiler = PlayerPrefs.GetInt(currentCar + "spoilerType");
		currentRim = PlayerPrefs.GetInt(currentCar + "rimType");

		SetStuff();

		//Stop menus showing on new select
		buyColor.SetActive(false);
		buyDecal.SetActive(false);

		//Setup button edges
		if(currentSelection != null)
			currentSelection.color = Color.white;

		currentSelection = select.GetComponent<Image>();

		currentSelection.color = Color.green;

		//Set variables and menus based on the chosen part to change
		cGO = select;

		// All strips are hidden, then only the one for the chosen part is shown, placed at its
		// current index.
		bodiesParent.gameObject.SetActive(false);
		rimsParent.gameObject.SetActive(false);
		spoilersParent.gameObject.SetActive(false);
		decalsParent.gameObject.SetActive(false);
		decalBG.SetActive(false);

		if(select == bodyButton)
		{
			Vector3 currentPos = bodiesParent.localPosition;
			bodiesParent.localPosition = new Vector3(-itemSepDis * currentBody, currentPos.y, currentPos.z);
			bodiesParent.gameObject.SetActive(true);
			if(PlayerPrefs.GetInt("body" + currentBody) != 1)
			{
				lockedOverlay.SetActive(true);
			}
			else
			{
				lockedOverlay.SetActive(false);
			}
			gemCost.text = "5";
		}
		else if(select == wheelButton)
		{
			Vector3 currentPos = rimsParent.localPosition;
			rimsParent.localPosition = new Vector3(-itemSepDis * currentRim, currentPos.y, currentPos.z);
			rimsParent.gameObject.SetActive(true);
			if(PlayerPrefs.GetInt("rim" + currentRim) != 1)
			{
				lockedOverlay.SetActive(true);
			}
			else
			{
				lockedOverlay.SetActive(false);
			}
			gemCost.text = "2";
		}
		else if(select == spoilerButton)
		{
			Vector3 currentPos = spoilersParent.localPosition;
			spoilersParent.localPosition = new Vector3(-itemSepDis * currentSpoiler, currentPos.y, currentPos.z);
			spoilersParent.gameObject.SetActive(true);
			if(PlayerPrefs.GetInt("spoiler" + currentSpoiler) != 1)
			{
				lockedOverlay.SetActive(true);
			}
			else
			{
				lockedOverlay.SetActive(false);
			}
			gemCost.text = "2";
		}
		else if(select == decalButton)
		{
			Vector3 currentPos = decalsParent.localPosition;
			decalsParent.localPosition = new Vector3(-itemSepDis * currentDecalGroup, currentPos.y,currentPos.z);
			decalsParent.gameObject.SetActive(true);
			// The decal background is shown only if the first child of decalsParent has items.
			if(decalsParent.GetChild(0).childCount > 0)
			{
				decalBG.SetActive(true);
			}
			lockedOverlay.SetActive(false);
		}
	}

	public void BuyNewVehicle()
	{
		// A new vehicle costs 12 gems. It fills the slot in currentCar, which OnClick leaves at
		// the first unowned index when it opens this menu, with default parts and no decals.
		if(PlayerPrefs.GetInt("Gems") >= 12)
		{
			PlayerPrefs.SetInt("Gems",PlayerPrefs.GetInt("Gems") - 12);
			gems.text = PlayerPrefs.GetInt("Gems").ToString();
			newVehicleMenu.SetActive(false);
			newTypeLeft.SetActive(true);
			newTypeRight.SetActive(true);
			newTypeOkay.SetActive(true);
			PlayerPrefs.SetInt("OwnedVehicles",PlayerPrefs.GetInt("OwnedVehicles") + 1);
			PlayerPrefs.SetInt(currentCar + "chassisType", 3);
			PlayerPrefs.SetInt(currentCar + "bodyType", 21);
			PlayerPrefs.SetInt(currentCar + "rimType", 1);
			PlayerPrefs.SetInt(currentCar + "spoilerType",0);

			PlayerPrefs.SetString(currentCar + "bodyColor","0,0.12,0.58");
			PlayerPrefs.SetString(currentCar + "decalType", string.Empty);
			PlayerPrefs.SetString(currentCar + "decalColor", string.Empty);

			currentChassis = PlayerPrefs.GetInt(currentCar + "chassisType");
			currentBody = PlayerPrefs.GetInt(currentCar + "bodyType");
			currentSpoiler = PlayerPrefs.GetInt(currentCar + "spoilerType");
			currentRim = PlayerPrefs.GetInt(currentCar + "rimType");

			decalsChanged = true;
			// Icons for the old decal lists are turned off before parseDecals replaces those
			// lists.
			SetAllDecalIcons(false);
			parseDecals();

			SetStuff();

			// SetStuff re-enables the vehicle arrows, so they are hidden again until NewTypeDone.
			typeLeft.SetActive(false);
			typeRight.SetActive(false);

			Analytics.instance.UpdateValue("Bought Model");
		}else
		{
			selectCoinsMenu.SetActive(true);
		}
	}

	public void NewTypeLeft()
	{
		// Steps the chassis back with wrap-around: 0 becomes -1, which becomes 3.
		int chassisType = PlayerPrefs.GetInt(currentCar + "chassisType") - 1;
		if(chassisType == -1)
		{
			chassisType = 3;
		}


		PlayerPrefs.SetInt(currentCar + "chassisType", chassisType);
		currentChassis = PlayerPrefs.GetInt(currentCar + "chassisType");
		
		SetStuff();
		typeLeft.SetActive(false);
		typeRight.SetActive(false);
	}

	public void NewTypeRight()
	{
		// Steps the chassis forward with wrap-around: 3 becomes 4, which becomes 0.
		int chassisType = PlayerPrefs.GetInt(currentCar + "chassisType") + 1;
		if(chassisType == 4)
		{
			chassisType = 0;
		}
		
		
		PlayerPrefs.SetInt(currentCar + "chassisType", chassisType);
		currentChassis = PlayerPrefs.GetInt(currentCar + "chassisType");
		
		SetStuff();
		typeLeft.SetActive(false);
		typeRight.SetActive(false);
	}

	public void NewTypeDone()
	{
		typeLeft.SetActive(true);
		typeRight.SetActive(true);
		play.transform.parent.gameObject.SetActive(true);
		editButton.transform.parent.gameObject.SetActive(true);
		newTypeLeft.SetActive(false);
		newTypeRight.SetActive(false);
		newTypeOkay.SetActive(false);
		
		SetAllDecalIcons(false);
		parseDecals();
		SetStuff();
		
		
	}

	public void OnClick(GameObject button)
	{
		if(button == typeLeft)
		{
			newVehicleMenu.SetActive(false);
			play.transform.parent.gameObject.SetActive(true);
			editButton.transform.parent.gameObject.SetActive(true);
			
			// SetStuff hides this arrow at vehicle 0, so it is only reachable from 1 upward.
			currentCar--;
			currentChassis = PlayerPrefs.GetInt(currentCar + "chassisType");
			currentBody = PlayerPrefs.GetInt(currentCar + "bodyType");
			currentSpoiler = PlayerPrefs.GetInt(currentCar + "spoilerType");
			currentRim = PlayerPrefs.GetInt(currentCar + "rimType");

			SetAllDecalIcons(false);
			parseDecals();
			SetStuff();
		}
		else if(button == typeRight)
		{
			currentCar ++;

			// Past the last owned vehicle, currentCar stays on the new index and the purchase menu
			// replaces play and edit.
			if(currentCar < PlayerPrefs.GetInt("OwnedVehicles"))
			{
				currentChassis = PlayerPrefs.GetInt(currentCar + "chassisType");
				currentBody = PlayerPrefs.GetInt(currentCar + "bodyType");
				currentSpoiler = PlayerPrefs.GetInt(currentCar + "spoilerType");
				currentRim = PlayerPrefs.GetInt(currentCar + "rimType");

				SetAllDecalIcons(false);
				parseDecals();
				SetStuff();
			}
			else
			{
				typeRight.SetActive(false);
				newVehicleMenu.SetActive(true);
				play.transform.parent.gameObject.SetActive(false);
				editButton.transform.parent.gameObject.SetActive(false);
			}
		}
		else if(button == back)
		{
			if(selectCoinsMenu.activeSelf)
			{
				selectCoinsMenu.SetActive(false);
			}
			else
			{
				menuScript.editVehicle = false;
				menuScript.editControls.SetActive(false);
			}
		}
		else if(button == play)
		{
			// Loads build scene index 3 with PlayOrEdit set to 0.
			PlayerPrefs.SetInt("PlayOrEdit",0);
			Application.LoadLevel(3);
		}
		else if(button == editButton)
		{
			EditModeSet(true);
		}
	}

	void EditModeSet(bool set)
	{
		// Drops any unbought previews before the cameras switch.
		currentBody = PlayerPrefs.GetInt(currentCar + "bodyType");
		currentSpoiler = PlayerPrefs.GetInt(currentCar + "spoilerType");
		currentRim = PlayerPrefs.GetInt(currentCar + "rimType");
		SetStuff();
		
		editCam.SetActive(set);
		editControls.SetActive(!set);
		
		SetSelection(bodyButton);
		
		editMode = set;

		// Previews are spawned only once; later calls find a MeshFilter under bodiesParent and
		// reuse them.
		if(bodiesParent.gameObject.GetComponentInChildren<MeshFilter>() == null)
		{
			for(int i = 0; i < carParts.bodies.Length; i++)
			{
				GameObject spawned = Instantiate(bodyMesh.gameObject, bodiesParent.position, bodiesParent.rotation);
				spawned.GetComponent<MeshFilter>().mesh = carParts.bodies[i];
				spawned.transform.parent = bodiesParent;
				spawned.transform.localEulerAngles = new Vector3(90,-45,0);
				// Each preview is placed at -itemSepDis times its index, the layout that
				// EditMode's rounding and snapping assume.
				spawned.transform.localPosition = Vector3.right * (-itemSepDis * i);
				spawned.transform.localScale = Vector3.one * 0.4f;
			}

			for(int i = 0; i < carParts.rims.Length; i++)
			{
				GameObject spawned = Instantiate(rimFilters[0].gameObject, rimsParent.position, rimsParent.rotation);
				spawned.GetComponent<MeshFilter>().mesh = carParts.rims[i];
				spawned.transform.parent = rimsParent;
				spawned.transform.localEulerAngles = new Vector3(-105,0,0);
				spawned.transform.localPosition = Vector3.right * (-itemSepDis * i) - Vector3.up * 0.1f;
				spawned.transform.localScale = Vector3.one;
			}

			for(int i = 0; i < carParts.spoilers.Length; i++)
			{
				GameObject spawned = Instantiate(spoilerPos.gameObject, spoilersParent.position, spoilersParent.rotation);
				spawned.GetComponent<MeshFilter>().mesh = carParts.spoilers[i];
				spawned.transform.parent = spoilersParent;
				spawned.transform.localEulerAngles = new Vector3(90,-45,0);
				spawned.transform.localPosition = Vector3.right * (-itemSepDis * i) - Vector3.up * -0.08f;
				spawned.transform.localScale = Vector3.one * 0.6f;
			}

			// Each group item shows its first texture, and its first child holds one item per
			// texture stacked at itemSepDis steps; GroupClick and DecalBack move that child in and
			// out of decalListParent.
			for(int i = 0; i < carParts.decals.Length; i++)
			{
				GameObject spawned = Instantiate(groupItem, decalsParent.position, decalsParent.rotation);
				spawned.GetComponent<RawImage>().texture = carParts.decals[i].textures[0];
				spawned.transform.parent = groupsParent;
				spawned.transform.localEulerAngles = new Vector3(0,0,90);
				spawned.transform.localPosition = Vector3.right * (-itemSepDis * i) + Vector3.up * -0.015f;

				for(int j = 0; j < carParts.decals[i].textures.Length; j++)
				{
					GameObject subSpawned = Instantiate(decalItem, decalsParent.position, decalsParent.rotation);
					subSpawned.GetComponent<RawImage>().texture = carParts.decals[i].textures[j];
					subSpawned.transform.parent = spawned.transform.GetChild(0);
					subSpawned.transform.localEulerAngles = new Vector3(0,0,0);
					subSpawned.transform.localPosition = Vector3.up * (itemSepDis * j) + Vector3.right * -0.029f;
				}
			}
		}

		// The body strip stays active because SetSelection chose it above.
		rimsParent.gameObject.SetActive(false);
		spoilersParent.gameObject.SetActive(false);
		decalsParent.gameObject.SetActive(false);

		// Shows the owned icon for each decal in the lists.
		SetAllDecalIcons(true);
	}


	public void DecalClick()
	{
		if(decalsParent.gameObject.activeSelf)
		{
			if(groupsParent.gameObject.activeSelf)
			{
				// In group view a click opens the group; in list view it toggles only owned
				// decals, or one already toggled this visit, while unowned ones must go through
				// BuyDecal.
				GroupClick();
			}
			else if(PlayerPrefs.GetString(currentCar + "decalType").Contains("," + currentDecalGroup + "," + currentDecal + ",") || PlayerPrefs.GetString(currentCar + "decalType").StartsWith(currentDecalGroup + "," + currentDecal + ",") || removed)
			{
				removed = true;
				DecalSet();
			}
		}
	}

	void DecalSet()
	{
		if(decalsParent.gameObject.activeSelf)
		{
			// A non-preview AddDecal toggles the entry and its icon; SetStuff then saves the
			// result because AddDecal set decalsChanged.
			AddDecal(currentDecalGroup, currentDecal, false);	

			SetStuff();
		}
	}

	void GroupClick()
	{
		removeDecalsButton.SetActive(false);

		if(decalsParent.gameObject.activeSelf)
		{
			// Child 0 of the group item is its decal container, moved under decalListParent so it
			// can be shown on its own.
			GameObject spawned = groupsParent.GetChild(currentDecalGroup).GetChild(0).gameObject;
			spawned.SetActive(true);
			decalBG.SetActive(true);
			spawned.transform.parent = decalListParent.transform;
			groupsParent.gameObject.SetActive(false);
		}

		PreviewDecal();
	}

	void DecalBack()
	{
		// Removes the unbought preview unless the decal was toggled by a click.
		if(!removed)
			PreviewDecal();

		GameObject spawned = decalListParent.GetChild(0).gameObject;
		spawned.SetActive(false);
		decalBG.SetActive(false);
		spawned.transform.parent = groupsParent.GetChild(currentDecalGroup);
		// Putting the container back at index 0 keeps the GetChild(0) lookups in GroupClick and
		// SetAllDecalIcons valid.
		spawned.transform.SetSiblingIndex(0);
		Vector3 currentPos = decalsParent.localPosition;
		decalsParent.localPosition = new Vector3(-itemSepDis * currentDecalGroup, currentPos.y, currentPos.z);
		groupsParent.gameObject.SetActive(true);
		buyDecal.SetActive(false);
		removeDecalsButton.SetActive(true);
		removed = false;

	}

	void parseDecals()
	{
		// Every non-empty string written by SetStuff contains ';', so any stored value without one
		// is reset to empty.
		if(!PlayerPrefs.GetString(currentCar + "decalType").Contains(";"))
		{
			PlayerPrefs.SetString(currentCar + "decalType", string.Empty);
		}


		decals = new List<int>();
		groups = new List<int>();
		decalColors = new List<Vector3>();

		if(PlayerPrefs.GetString(currentCar + "decalType") != string.Empty)
		{
			string[] temp = PlayerPrefs.GetString(currentCar + "decalType").Split(',');

			// Entries are read in triples; "1,2,0.5;0.2;1" gives group 1, decal 2 and tint (0.5,
			// 0.2, 1).
			for(int i = 0; i < temp.Length; i += 3)
			{
				groups.Add(int.Parse(temp[i]));
				decals.Add(int.Parse(temp[i + 1]));
				string[] rgb = temp[i + 2].Split(';');
				decalColors.Add(new Vector3(float.Parse(rgb[0], CultureInfo.InvariantCulture), float.Parse(rgb[1], CultureInfo.InvariantCulture), float.Parse(rgb[2], CultureInfo.InvariantCulture)));
			}
		}

		decalsChanged = true;
	}

	void PreviewDecal()
	{
		// Only unowned decals are previewed, and each call toggles, so calls come in pairs: the
		// first adds the preview and the second removes it.
		if(!PlayerPrefs.GetString(currentCar + "decalType").Contains("," + currentDecalGroup + "," + currentDecal + ",") && !PlayerPrefs.GetString(currentCar + "decalType").StartsWith(currentDecalGroup + "," + currentDecal + ",") )
		{
			AddDecal(currentDecalGroup, currentDecal, true);
			UpdateDecals();
			buyDecal.SetActive(true);
		}
		else
		{
			buyDecal.SetActive(false);
		}



	}

	void AddDecal(int group, int type, bool preview)
	{
		bool setIcons = true;
		
		// Acts as a toggle: a matching entry is removed, otherwise a new one is appended with the
		// material's current _Color2 tint.
		for(int i = 0; i < groups.Count; i++)
		{
			if(groups[i] == group && decals[i] == type)
			{
				setIcons = false;

				groups.RemoveAt(i);
				decals.RemoveAt(i);
				decalColors.RemoveAt(i);
			}
		}
		
		if(setIcons)
		{
			groups.Add(group);
			decals.Add(type);
			
			Color currentCol = carColor.GetColor("_Color2");
			
			decalColors.Add(new Vector3(currentCol.r,currentCol.g,currentCol.b));
		}
		
		decalsChanged = true;
		
		
		if(!preview)
		{
			// Only real toggles touch the icon, turning it on when the entry was added and off
			// when it was removed.
			decalListParent.GetChild(0).GetChild(type).GetChild(0).gameObject.SetActive(setIcons);
		}
	}

	void UpdateDecals()
	{
		// Passes the list objects to the combiner and redraws without saving them.
		texCombiner.groups = groups;
		texCombiner.layers = decals;
		texCombiner.colors = decalColors;
		texCombiner.SetTextures();
	}

	public void RemoveDecals()
	{
		hit ++;

		// The decals are cleared on the second press; SetStuff then saves an empty string.
		if(hit == 2)
		{
			SetAllDecalIcons(false);
			groups = new List<int>();
			decals = new List<int>();
			decalColors = new List<Vector3>();
			decalsChanged = true;
			SetStuff();
			hit = 0;
		}
	}

	void SetAllDecalIcons(bool set)
	{
		// Icons exist only after EditModeSet has spawned the previews. Each entry walks group,
		// container, item and icon, which requires the container to be back under its group.
		if(groupsParent.childCount != 0)
		{
			for(int i = 0; i < groups.Count; i++)
			{
				groupsParent.GetChild(groups[i]).GetChild(0).GetChild(decals[i]).GetChild(0).gameObject.SetActive(set);
			}
		}
	}

	void SetStuff()
	{
		typeLeft.SetActive(true);
		typeRight.SetActive(true);

		// The left arrow is hidden at the first vehicle and the right one at index OwnedVehicles,
		// the purchase slot.
		if(currentCar == 0)
		{
			typeLeft.SetActive(false);
		}
		if(currentCar == PlayerPrefs.GetInt("OwnedVehicles"))
		{
			typeRight.SetActive(false);
		}


		foreach(GameObject o in rcTypes)
		{
			o.SetActive(false);
		}
		// Only the chosen chassis object is active; the index is read from PlayerPrefs rather than
		// currentChassis.
		rcTypes[PlayerPrefs.GetInt(currentCar + "chassisType")].SetActive(true);
		bodyMesh.mesh = carParts.bodies[currentBody];
		carType.text = typeTitles[PlayerPrefs.GetInt(currentCar + "chassisType")];

		spoilerMesh.mesh = carParts.spoilers[currentSpoiler];

		rimColor.color = StringToCol(PlayerPrefs.GetString(currentCar + "rimColor"));
		carColor.color = StringToCol(PlayerPrefs.GetString(currentCar + "bodyColor"));
		spoilerColor.color = StringToCol(PlayerPrefs.GetString(currentCar + "spoilerColor"));

		carColor.SetColor("_Color2", StringToCol(PlayerPrefs.GetString(currentCar + "decalColor")));

		foreach(MeshFilter o in rimFilters)
		{
			o.mesh = carParts.rims[currentRim];
		}

		// While a locked part is on show the overlay is active and the choice is shown but not
		// saved.
		if(!lockedOverlay.activeSelf)
		{
			PlayerPrefs.SetInt(currentCar + "chassisType", currentChassis);
			PlayerPrefs.SetInt(currentCar + "bodyType", currentBody);
			PlayerPrefs.SetInt(currentCar + "spoilerType", currentSpoiler);
			PlayerPrefs.SetInt(currentCar + "rimType", currentRim);
		}

		if(decalsChanged)
		{
			string tempStr = string.Empty;

			for(int i = 0; i < decals.Count; i++)
			{
				if(tempStr != string.Empty)
				{
					tempStr += ",";
				}
				// Entries are joined with ',' and tint parts with ';', so two entries serialise as
				// "0,3,1;0;0,2,1,0.5;0.5;0.5", the form parseDecals reads back.
				tempStr += groups[i] + "," + decals[i] + "," + decalColors[i].x.ToString(CultureInfo.InvariantCulture) + ";" + decalColors[i].y.ToString(CultureInfo.InvariantCulture) + ";" + decalColors[i].z.ToString(CultureInfo.InvariantCulture);
			}
			
			PlayerPrefs.SetString(currentCar + "decalType", tempStr);

			
			texCombiner.groups = groups;
			texCombiner.layers = decals;
			texCombiner.colors = decalColors;
			texCombiner.SetTextures();
			
			decalsChanged = false;
		}

		buyColor.SetActive(false);
		// Saved so that Start reopens on this vehicle.
		PlayerPrefs.SetInt("currentCar",currentCar);
	}

	public void ShareVehicle()
	{
		editCam.SetActive(false);
		// Renders from the screenshot camera during the share call, then swaps back after 0.05
		// seconds.
		screenShotCam.SetActive(true);

		share.ShareImageWithText("Check out my custom vehicle in ReCharge RC!");

		Invoke("ReEnable",0.05f);
	}

	void ReEnable()
	{
		screenShotCam.SetActive(false);
		editCam.SetActive(true);
	}

	IEnumerator ShowMessage()
	{
		float time = 0;

		while(time < 3)
		{
			// PingPong of Time.time over 1 pulses the scale between 0.003 and 0.004 for about
			// three seconds, after which a zero scale hides the text.
			shareText.localScale =  Vector3.one * (0.003f + Mathf.PingPong(Time.time, 1)* 0.001f);
			
			time += Time.deltaTime;
			
			yield return null;
		}
		
		shareText.localScale = Vector3.zero;
	}
}

/*
 * Plays back a recorded run on a ghost vehicle from a semicolon-separated string. StartPlayback
 * checks the header, dresses the chosen vehicle and schedules UpdatePosition at the recorded
 * interval. Each tick starts MoveToPosition, which eases wantPos and wantRot toward the next
 * sample. Update then lerps the transform toward those targets, so motion is smoothed twice.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayReplay : MonoBehaviour {
	public Transform[] vehicles;
	public MeshFilter body, spoiler;
	public string replayData;
	string[] replayBits;
	/// <summary>
	/// Index into replayBits of the next position sample; StartPlayback sets it to 6, the first
	/// entry after the header.
	/// </summary>
	int index = 5;
	bool playing;
	public LoadLevel levelInfo;
	public RectTransform replayUser, canvas;
	public Camera cam;
	public bool loadPrefs = true;
	public float lerpSpeed;
	public CarParts carParts;
	Vector3 wantPos;
	Quaternion wantRot;

	public string oldReplay;
	public Replay replay;
	public string newReplay;
	void Start () {
	}
	public void StartPlayback(){
		foreach(Transform t in vehicles){
			t.gameObject.SetActive(false);
		}
		if(loadPrefs){
			if(PlayerPrefs.GetInt ("UseTemp") == 0){
				loadReplay (levelInfo.UID +"Replay");
			}else{
				loadReplay (PlayerPrefs.GetString ("CurrentID") + "Replay");
			}
		}
		if(!string.IsNullOrEmpty (replayData)){
			// The header holds [0] the sample interval in seconds, [1] the vehicle, [2] the body,
			// [3] the spoiler, [4] the start position and [5] the start rotation. Position and
			// rotation pairs follow.
			if(replayBits.Length <= 5){
				print("Replay Is In Wrong Format");
				return;
			}
			int vehicleNum, bodyNum, spoilerNum;
			// Out-of-range indices are rejected here, so a bad replay prints a message instead of
			// indexing past vehicles or the part arrays.
			if(!int.TryParse(replayBits[1], out vehicleNum) || vehicleNum < 0 || vehicleNum >= vehicles.Length
				|| !int.TryParse(replayBits[2], out bodyNum) || bodyNum < 0 || bodyNum >= carParts.bodies.Length
				|| !int.TryParse(replayBits[3], out spoilerNum) || spoilerNum < 0 || spoilerNum >= carParts.spoilers.Length){
				print("Replay Is In Wrong Format");
				return;
			}
			vehicles[vehicleNum].gameObject.SetActive(true);
			body.gameObject.SetActive(true);
			spoiler.gameObject.SetActive(true);
			body.transform.parent = vehicles[vehicleNum];
			spoiler.transform.parent = vehicles[vehicleNum];
			body.mesh = carParts.bodies[bodyNum];
			spoiler.mesh = carParts.spoilers[spoilerNum];
			transform.position = ParsePos (replayBits[4]);
			transform.rotation = ParseRot (replayBits[5]);
			wantPos = transform.position;
			wantRot = transform.rotation;
			playing = true;
			index = 6;
			replayUser.gameObject.SetActive(true);
			InvokeRepeating("UpdatePosition", 0, float.Parse(replayBits[0]));
		}
	}
	/// <summary>
	/// Positions are stored as integer hundredths; for example, "123,45,-6" parses to (1.23, 0.45,
	/// -0.06).
	/// </summary>
	Vector3 ParsePos(string input){
		string[] positions = input.Split(","[0]);
		return new Vector3(float.Parse(positions[0])/100, float.Parse(positions[1])/100, float.Parse(positions[2])/100);
	}
	/// <summary>
	/// Quaternion components are stored as thousandths, in x,y,z,w order.
	/// </summary>
	Quaternion ParseRot(string input){
		string[] rotations = input.Split(","[0]);
		return new Quaternion(float.Parse(rotations[0])/1000, float.Parse(rotations[1])/1000, float.Parse(rotations[2])/1000, float.Parse(rotations[3])/1000);
	}
	public void StopPlayback(){
		if(playing){
			CancelInvoke("UpdatePosition");
			StopAllCoroutines();
			transform.position = ParsePos(replayBits[4]);
			transform.rotation = ParseRot(replayBits[5]);
			index = 5;
			vehicles[int.Parse(replayBits[1])].gameObject.SetActive(false);
			replayUser.gameObject.SetActive(false);
			playing = false;
		}
	}
	void Update () {
		if(playing){
			transform.position = Vector3.Lerp(transform.position, wantPos, Time.deltaTime * lerpSpeed);
			transform.rotation = Quaternion.Lerp(transform.rotation, wantRot, Time.deltaTime * lerpSpeed);
		}
	}

	void UpdatePosition(){
		StopCoroutine ("MoveToPosition");
	

		// Advances two entries per tick until index reaches replayBits.Length − 2, then ends
		// playback.
		if(index < replayBits.Length-2){
			
			StopCoroutine("MoveToPosition");
			StartCoroutine(MoveToPosition(transform, ParseRot(replayBits[index + 1]), ParsePos(replayBits[index]), float.Parse(replayBits[0])));
			index += 2;
		}else{
			print("Replay Complete");
			CancelInvoke("UpdatePosition");
			StopCoroutine("MoveToPosition");
			transform.position = ParsePos(replayBits[4]);
			transform.rotation = ParseRot(replayBits[5]);
			replayUser.gameObject.SetActive(false);
			StopPlayback();
			// StopPlayback hides the vehicle, so it is switched back on here to stay visible at
			// its start pose.
			vehicles[int.Parse(replayBits[1])].gameObject.SetActive(true);
		}
	}
	IEnumerator MoveToPosition(Transform target, Quaternion rotation, Vector3 position, float timeToMove){
		// Starting from the current targets rather than the transform lets each segment continue
		// from where the last one aimed.
		var currentPos = wantPos;
		var currentRot = wantRot;
		var t = 0f;
		while(t < 1){
			t += Time.deltaTime / timeToMove;
			wantPos = Vector3.Lerp(currentPos, position, t);
			wantRot = Quaternion.Lerp(currentRot, rotation, t);
			
			Vector3 worldPos = cam.WorldToViewportPoint(target.position);
			// Places the name label over the vehicle in canvas units, 10% above its viewport
			// height.
			replayUser.anchoredPosition = new Vector2(canvas.rect.width * worldPos.x, canvas.rect.height * worldPos.y * 1.1f);
			yield return null;
		}
	}
	public void loadReplay(string playerPref){
		replayData = PlayerPrefs.GetString( playerPref);
		if(!string.IsNullOrEmpty(replayData)){
			print("Replay Loaded, Starting Playback");
			replayBits = replayData.Split (";"[0]);
		}else{
			print("No Replay Data");
		}
	}
	public void UseReplay(string replayString){
		replayData = replayString;
		if(!string.IsNullOrEmpty(replayData)){
			print("Replay Downloaded, Starting Playback");
			replayBits = replayData.Split (";"[0]);
			// Clearing loadPrefs keeps StartPlayback from replacing this downloaded data with the
			// local replay.
			loadPrefs = false;
		}else{
			print("No Replay Data");
		}
	}
}

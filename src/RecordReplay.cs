/*
 * Records a target's pose at a fixed interval into one semicolon-separated string and stores it in
 * PlayerPrefs. Record writes a header (interval, then chassis, body and spoiler types read for the
 * current car) and schedules SavePosition, which appends one rounded position and rotation per
 * tick. StopRecording cancels the schedule, ResetRecording discards the string and starts over,
 * and SaveReplay writes the string under the given key and keeps a copy in lastSavedReplay.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Replay {
    public int vehicleType;
    public int body;
    public int spoiler;
    public List<sTools.sVector3> positions;
    public List<sTools.sQuaternion> rotations;
    public float playBackInterval;
}

public class RecordReplay : MonoBehaviour {
    public Transform target;
    public float recordInterval;
    public Replay replay;
    public Replay blankReplay;
    bool recording;

    public PlayReplay replayer;

    public string lastSavedReplay;
    public string replayRawData;

    public void Record () {
        // The guard stops a second InvokeRepeating from stacking, which would double every sample.
        if (!recording) {
            int car = PlayerPrefs.GetInt("currentCar");
            // Header layout is "interval;chassis;body;spoiler;", with each part type looked up
            // under a key prefixed by the current car number.
            replayRawData = recordInterval + ";" + PlayerPrefs.GetInt(car + "chassisType") + ";" + PlayerPrefs.GetInt(car + "bodyType") + ";" + PlayerPrefs.GetInt(car + "spoilerType") + ";";
            InvokeRepeating("SavePosition", 0, recordInterval);
            recording = true;
        }
    }
    void SavePosition() {
        Vector3 pos = target.position * 100;
        // Position is kept in hundredths: x = 1.234 becomes 123.4, then rounds to 123.
        pos = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), Mathf.Round(pos.z));
        Quaternion rot = target.rotation;
        // Rotation components are kept in thousandths: 0.7071 becomes 707.1, then rounds to 707.
        rot = new Quaternion(Mathf.Round(rot.x * 1000), Mathf.Round(rot.y * 1000), Mathf.Round(rot.z * 1000), Mathf.Round(rot.w * 1000));
        // Each sample adds two fields, "px,py,pz;" then "rx,ry,rz,rw;".
        replayRawData += pos.x + "," + pos.y + "," + pos.z + ";" + rot.x + "," + rot.y + "," + rot.z + "," + rot.w + ";";
    }
    public void StopRecording() {
        CancelInvoke("SavePosition");
        recording = false;
    }

    public void ResetRecording() {
        // Cancelling first keeps the restart below from running two schedules at once.
        CancelInvoke("SavePosition");
        recording = false;
        int car = PlayerPrefs.GetInt("currentCar");
        replayRawData = recordInterval + ";" + PlayerPrefs.GetInt(car + "chassisType") + ";" + PlayerPrefs.GetInt(car + "bodyType") + ";" + PlayerPrefs.GetInt(car + "spoilerType") + ";";
        InvokeRepeating("SavePosition", 0, recordInterval);
        recording = true;
    }

    public void SaveReplay (Replay toSave, string playerPref) {
        PlayerPrefs.SetString(playerPref, replayRawData);
        lastSavedReplay = replayRawData;
        print("Replay Saved");
    }
}

/*
 * Downloads redeemable codes when enabled and grants coins or gems for a matching code not used
 * before. Used codes are kept in PlayerPrefs as UsedCode0, UsedCode1, … with CodesUsed as the
 * count, so each code pays out once per device.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class OnlineCode : MonoBehaviour {
	public Text coins;
	public Text gems;
	public Text gems2;
	public string[] codes;
	public int[] amounts;
	public int[] types;
	public AudioSource source;
	
	void OnEnable(){
		StartCoroutine(GetCodes());
	}

	public IEnumerator GetCodes() {
		WWWForm form = new WWWForm();
		form.AddField("Action", "Check");
		
		string url = "http://scores.example/RCGame/Codes.php";
		WWW upload = new WWW(url, form);
		yield return upload;
		
		if(!string.IsNullOrEmpty(upload.error)) {
			print("None: " + upload.error);
		}
		else if (upload.text.Length > 2){
			codes = upload.text.Split(","[0]);
			amounts = new int[codes.Length];
			types = new int[codes.Length];
			for(int i = 0; i < codes.Length; i++){
				string[] p = codes[i].Split(":"[0]);
				codes[i] = p[0];
				amounts[i] = int.Parse(p[1]);
				types[i] = int.Parse(p[2]);
			}
		}
	}
	void success(int toUse) {
		// Type 0 adds coins and type 1 adds gems; any other type gives nothing but is still
		// recorded as used.
		if(types[toUse] == 0){
			PlayerPrefs.SetInt("Coins", PlayerPrefs.GetInt("Coins") + amounts[toUse]);
			coins.text = PlayerPrefs.GetInt("Coins").ToString();
		}else if(types[toUse] == 1){
			PlayerPrefs.SetInt("Gems", PlayerPrefs.GetInt("Gems") + amounts[toUse]);
			gems.text = PlayerPrefs.GetInt("Gems").ToString();
			gems2.text = PlayerPrefs.GetInt("Gems").ToString();
		}
		print("Success: " + types[toUse] + " : " + amounts[toUse]);
		PlayerPrefs.SetString("UsedCode" + PlayerPrefs.GetInt("CodesUsed"), codes[toUse]);
		PlayerPrefs.SetInt("CodesUsed", PlayerPrefs.GetInt("CodesUsed") + 1);
		source.Play();
	}
	public void CheckCode(string code){
		for(int i = 0; i < codes.Length; i++){
			if(code == codes[i]){
				bool used = false;
				for(int k = 0; k < PlayerPrefs.GetInt("CodesUsed"); k++){
					if(PlayerPrefs.GetString("UsedCode" + k) == codes[i]){
						used = true;
					}
				}
				if(!used){
					success(i);
				}
				// The panel closes on any matching code, whether or not it was redeemed.
				gameObject.SetActive(false);
			}
		}
	}
}

/*
 * Posts the user name, level name and level data as a form to the upload server, reporting
 * progress in a Text. On success it marks the level in PlayerPrefs and opens the share menu.
 * Either way, the message clears after two seconds.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UploadLevel : MonoBehaviour {
    public Text text;
    public GameObject shareMenu;
    public IEnumerator UploadALevel(string UserName, string LevelName, string LevelInfo)
    {
        text.text = "Uploading...";
        text.color = Color.white;
        WWWForm form = new WWWForm();
        form.AddField("UserName", UserName);
        form.AddField("LevelName", LevelName);
        form.AddField("LevelInfo", LevelInfo);

        string url = "http://levels.example/RCGame/UploadLevel.php";
        WWW upload = new WWW(url, form);
        // Waits until the request finishes before error is read.
        yield return upload;
        
        if (!string.IsNullOrEmpty(upload.error))
        {
            print(upload.error);
            text.text = upload.error;
            text.color = Color.red;
            Invoke("DisableText", 2);
        }
        else
        {
            text.text = "Upload Complete!";
            Invoke("DisableText", 2);
            text.color = Color.white;
            // The key is the level name itself, set to 1 once uploaded.
            PlayerPrefs.SetInt(LevelName, 1);
            shareMenu.SetActive(true);
        }
    }

    void DisableText()
    {
        text.text = string.Empty;
    }
    
}

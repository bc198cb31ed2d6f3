/*
 * Stores a player name in PlayerPrefs under "UserName". At start the panel hides itself once a
 * name exists, and otherwise hides its back button so a name must be given first. OnClick strips
 * punctuation, then routes the text: a leading '#' goes to the code checker only after a name is
 * saved, the reserved name needs a password on the next submission, and other non-empty text
 * becomes the name.
 */
using UnityEngine;
using UnityEngine.UI;


public class UserName : MonoBehaviour
{
    public InputField textInput;
    /// <summary>
    /// Set after the reserved name is entered, so the next click is checked as its password. Other
    /// non-code outcomes clear it.
    /// </summary>
    bool belvonoLogIn;
    public OnlineCode code;
    public GameObject backButton;
    // Start is called before the first frame update
    void Start()
    {
        if (PlayerPrefs.GetString("UserName") != string.Empty)
        {
            gameObject.SetActive(false);
        }
        else
        {
            backButton.SetActive(false);
        }
    }
    public void OnClick()
    {
        // These characters are removed before any check, so "a,b.c" is handled as "abc".
        textInput.text = textInput.text.Replace(",", string.Empty);
        textInput.text = textInput.text.Replace(";", string.Empty);
        textInput.text = textInput.text.Replace(".", string.Empty);
        textInput.text = textInput.text.Replace("_", string.Empty);
        if (PlayerPrefs.GetString("UserName") != string.Empty && textInput.text.Length > 0 && textInput.text[0] == '#')
        {
            code.CheckCode(textInput.text);
            return;
        }
        else if (belvonoLogIn && textInput.text == "Nova123")
        {
            PlayerPrefs.SetString("UserName", "Belvono");
            belvonoLogIn = false;
            backButton.SetActive(true);
            gameObject.SetActive(false);
            print(PlayerPrefs.GetString("UserName"));
            return;
        }
        else if (textInput.text != string.Empty && textInput.text.ToLower() != "belvono")
        {
            
            if (PlayerPrefs.GetString("UserName") == string.Empty)
            {
                // Reported only when no name was saved before, so renaming does not count as a new
                // player.
                Analytics.instance.UpdateValue("New Player");
            }
            PlayerPrefs.SetString("UserName", textInput.text);
            backButton.SetActive(true);
            gameObject.SetActive(false);
            belvonoLogIn = false;
        }
        else if (textInput.text.ToLower() == "belvono")
        {
            // Clears the field and returns, keeping the panel open for the password.
            belvonoLogIn = true;
            textInput.text = string.Empty;
            return;
        }
        else
        {
            belvonoLogIn = false;
        }
        print(PlayerPrefs.GetString("UserName"));

    }
    public void Close()
    {
        gameObject.SetActive(false);
    }
}

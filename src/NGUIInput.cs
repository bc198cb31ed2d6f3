/*
 * Provides single-line text entry. A mouse-up raycast from UICam turns editing on when it hits
 * textBox, and hitting saveButton turns it off once text is non-empty. While editing is on,
 * desktop platforms read typed characters each frame and other platforms mirror the on-screen
 * keyboard. Both paths write text with a trailing cursor bar into UIText.
 */
using UnityEngine;
using UnityEngine.UI;
public class NGUIInput : MonoBehaviour {
	[HideInInspector]
	public string text = string.Empty;
	public Text UIText;
	[HideInInspector]
	public bool active;
	public GameObject saveButton;
	public GameObject textBox;
	public Camera UICam;
	bool pc;
	public bool allowSpaces;
	public int characterLimit;
	TouchScreenKeyboard touchKeyboard;
	void Start () {
		// The editors and desktop players use keystrokes; every other platform takes the touch
		// keyboard path.
		if(Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.WindowsPlayer){
			pc = true;
		}
	}
	void Update () {
		if (Input.GetMouseButtonUp (0)) {
			Ray ray = UICam.ScreenPointToRay (Input.mousePosition);
			RaycastHit hit;
			if (Physics.Raycast (ray, out hit, 100)) {
				if(hit.collider.gameObject == textBox){
					active = true;
				}
				if(hit.collider.gameObject == saveButton && text != string.Empty){
					active = false;
				}
				if(hit.collider.gameObject == textBox){
					touchKeyboard = TouchScreenKeyboard.Open(text);
				}
			}
		}
		if(active){
			if(pc){
				editText();
			}else{
				editTextTouch();
			}
		}
	}
	void editText(){
		char c;
		string input = Input.inputString;
		for(int i = 0; i < input.Length; i++)
		{
			c=input[i];
			// Backspace removes the last character, and newline and return are dropped, so Enter
			// never adds a line.
			if(text.Length > 1 && c == "\b"[0]){
				text = text.Remove(text.Length-1);
			}else if(text.Length == 1 && c == "\b"[0]){
				text = string.Empty;
			}else if(c != "\n"[0] && c != "\r"[0] && c != "\b"[0]){
				text += c;
			}
			if(!allowSpaces){
				text = text.Replace(' ', '_');
			}
			UIText.text = text;
		}
		UIText.text = text + "|";
		if(text.Length > characterLimit){
			text = text.Remove(characterLimit);
		}
		if(text == string.Empty){
			text = string.Empty;
		}
	}
	void editTextTouch(){
		if(touchKeyboard != null){
			if(!allowSpaces){
				// Spaces and line breaks become underscores, and the keyboard's own text is
				// rewritten so the user sees the change.
				touchKeyboard.text = touchKeyboard.text.Replace(' ', '_');
				touchKeyboard.text = touchKeyboard.text.Replace("\n"[0], '_');
				touchKeyboard.text = touchKeyboard.text.Replace("\r"[0], '_');
			}
			if(touchKeyboard.text.Length > characterLimit){
				touchKeyboard.text = touchKeyboard.text.Remove(characterLimit);
			}
			text = touchKeyboard.text;
		}
		UIText.text = text + "|";
	}
}

/*
 * While the mouse is held over the picker collider, moves the picker to the hit point and samples
 * the texture there. It then hides the buy button and sends the colour to the editor. On release
 * after such a drag, the buy button returns unless the decal button is selected.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorPicker : MonoBehaviour 
{
	public Transform picker;
	public Camera UICam;
	public GameObject pickerCollision;
	public Color pickerColor;
	public Vector2 pickerSize;
	public Texture2D pickerTex;
	public CarEditor editor;
	public GameObject buyColor;
	bool hittingThing;

	void Start () 
	{
	
	}
	
	void Update () 
	{
		if(Input.GetMouseButton(0))
		{
			RaycastHit hit;
			Ray ray = UICam.ScreenPointToRay(Input.mousePosition);
			if(Physics.Raycast(ray, out hit, 100))
			{
				if(hit.collider.gameObject == pickerCollision)
				{
					picker.position = hit.point;
					Vector3 position = picker.localPosition;
					// Local position is centred on zero, so it shifts by half the size to get 0–1
					// fractions; e.g. width 2 and x 0.5 give (0.5 + 1) / 2 = 0.75.
					Vector2 percentage = new Vector2((position.x + pickerSize.x / 2) / pickerSize.x, (position.y + pickerSize.y / 2) / pickerSize.y);
					Vector2 texSize = new Vector2(pickerTex.width, pickerTex.height);
					pickerColor = pickerTex.GetPixel(Mathf.RoundToInt(texSize.x* percentage.x),Mathf.RoundToInt(texSize.y* percentage.y));
					hittingThing = true;
					buyColor.SetActive(false);
					editor.ColorChange(pickerColor);
				}

			}
		}
		if(Input.GetMouseButtonUp(0))
		{
			if(hittingThing)
			{
				hittingThing = false;
				if(editor.cGO != editor.decalButton)
				{
					buyColor.SetActive(true);
				}
			}
		}
	}
}

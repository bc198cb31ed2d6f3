/*
 * Eases the slider back toward zero each frame at the input's snap speed unless SetBool marks it
 * held.
 */
using UnityEngine;
using UnityEngine.UI;

public class CenterSlider : MonoBehaviour 
{
	public Slider slider;
	public InputHandler input;
	bool holdingSlider;
	
	void Update()
	{
		if(!holdingSlider)
			slider.value = Mathf.Lerp(slider.value, 0, Time.deltaTime * input.snapAnalogSpeed);
	}
	public void SetBool(bool on)
	{
		holdingSlider = on;
	}
}

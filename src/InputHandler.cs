using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Turns the player's controls into two axes: axis1 throttle and axis2 steering, each -1 to 1.
/// The arrow keys win over the on-screen sliders while they are held.
/// </summary>
public class InputHandler : MonoBehaviour
{
	public Slider throttleSlider;
	public Slider steeringSlider;
	public float snapAnalogSpeed;
	[HideInInspector]
	public float axis1;
	[HideInInspector]
	public float axis2;
	[HideInInspector]
	public bool onAxis1;
	[HideInInspector]
	public bool onAxis2;

	void Update()
	{
		float throttle = (Input.GetKey(KeyCode.UpArrow) ? 1 : 0) - (Input.GetKey(KeyCode.DownArrow) ? 1 : 0);
		float steering = (Input.GetKey(KeyCode.RightArrow) ? 1 : 0) - (Input.GetKey(KeyCode.LeftArrow) ? 1 : 0);
		if(throttle == 0 && throttleSlider != null)
			throttle = throttleSlider.value;
		if(steering == 0 && steeringSlider != null)
			steering = steeringSlider.value;
		axis1 = Mathf.Clamp(throttle, -1, 1);
		axis2 = Mathf.Clamp(steering, -1, 1);
		onAxis1 = Mathf.Abs(axis1) > 0.01f;
		onAxis2 = Mathf.Abs(axis2) > 0.01f;
	}
}

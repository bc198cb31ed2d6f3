using UnityEngine;

public class CheckCollision : MonoBehaviour
{
	/// <summary>
	/// Set when contact begins and while it lasts, cleared when it ends.
	/// </summary>
	public bool colliding;

	void OnCollisionEnter (Collision collider)
	{
		colliding = true;
	}
	void OnCollisionStay (Collision collider)
	{
		colliding = true;
	}
	void OnCollisionExit (Collision collider)
	{
		colliding = false;
	}

}

using UnityEngine;

public class CheckCollision : MonoBehaviour
{
	/// <summary>
	/// Set when contact begins, then cleared by the next stay or exit callback.
	/// </summary>
	public bool colliding;

	void OnCollisionEnter (Collision collider)
	{
		colliding = true;
	}
	void OnCollisionStay (Collision collider)
	{
		colliding = false;
	}
	void OnCollisionExit (Collision collider)
	{
		colliding = false;
	}

}

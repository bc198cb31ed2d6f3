/*
 * Spins a wheel rigidbody about its local X axis from the arrow keys and feeds the scaled spin
 * speed into a shader property on motionVectorRenderer.
 */
using UnityEngine;

public class ExampleWheelController : MonoBehaviour
{
    private static class Uniforms
    {
        /// <summary>
        /// The property ID is looked up once and reused every frame.
        /// </summary>
        internal static readonly int _MotionAmount = Shader.PropertyToID("_MotionAmount");
    }

    public float acceleration;
    public Renderer motionVectorRenderer;

    Rigidbody m_Rigidbody;

	void Start ()
    {
        m_Rigidbody = GetComponent<Rigidbody>();
        // Raises the rigidbody's spin-speed cap so the wheel can reach 100 rad/s.
        m_Rigidbody.maxAngularVelocity = 100f;
	}
	
	void Update ()
    {
	    if (Input.GetKey(KeyCode.UpArrow))
        {
            // VelocityChange ignores mass, so acceleration directly changes angular velocity.
            m_Rigidbody.AddRelativeTorque(new Vector3(-1f * acceleration, 0f, 0f), ForceMode.VelocityChange);
        }
        else if (Input.GetKey(KeyCode.DownArrow))
        {
            m_Rigidbody.AddRelativeTorque(new Vector3(1f * acceleration, 0f, 0f), ForceMode.VelocityChange);
        }

        // For example, an angular velocity x of -40 gives 0.4, which is clamped below to 0.25.
        var velocity = -m_Rigidbody.angularVelocity.x / 100f;

        if (motionVectorRenderer)
        {
            // Accessing material gives this renderer its own material instance.
            motionVectorRenderer.material.SetFloat(Uniforms._MotionAmount, Mathf.Clamp(velocity, -0.25f, 0.25f));
        }
	}
}

/*
 * Drives a wheeled vehicle each physics step from two input axes. axis1 sets motor torque and,
 * when negative, brake torque, while axis2 sets the steer angle. Each axle is updated in turn,
 * then its wheel meshes are moved to the colliders' poses.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Serializable so axles can be set up in the Inspector. The two flags choose which axles take
/// drive torque and steering.
/// </summary>
[System.Serializable]
public class AxleInfo
{
    public WheelCollider leftWheel;
    public Transform visualLeftWheel;
    public WheelCollider rightWheel;
    public Transform visualRightWheel;
    public bool motor; 
    public bool steering; 
}

public class WheelColliderControls : MonoBehaviour
{


    public List<AxleInfo> axleInfos;
    public float maxMotorTorque;
    public float maxSteeringAngle;
    public float maxBrakeTorque;
    public InputHandler userInput;
    public void FixedUpdate()
    {

        float motor = maxMotorTorque * userInput.axis1;
        // With axis1 = -0.5 and maxBrakeTorque 100 this gives 50. For positive input it goes
        // negative but is then not applied.
        float brakeForce = maxBrakeTorque * -userInput.axis1;
        float steering = maxSteeringAngle * userInput.axis2;
        foreach (AxleInfo axleInfo in axleInfos)
        {
            if (axleInfo.steering)
            {
                axleInfo.leftWheel.steerAngle = steering;
                axleInfo.rightWheel.steerAngle = steering;
            }
            if (axleInfo.motor)
            {
                axleInfo.leftWheel.motorTorque = motor;
                axleInfo.rightWheel.motorTorque = motor;
            }
            // Braking reaches every axle, motor or not, and motor torque stays applied while
            // braking. The else branch zeroes brakes so they release once input is no longer
            // negative.
            if(userInput.axis1 < 0)
            {
                axleInfo.leftWheel.brakeTorque = brakeForce;
                axleInfo.rightWheel.brakeTorque = brakeForce;
            }
            else
            {
                axleInfo.leftWheel.brakeTorque = 0;
                axleInfo.rightWheel.brakeTorque = 0;
            }
            
            updateVisual(axleInfo);
        }
    }
    /// <summary>
    /// Copies each collider's world pose onto its visual transform. This only moves meshes and does
    /// not feed back into the physics.
    /// </summary>
    public void updateVisual(AxleInfo axle)
    {
        Vector3 position;
        Quaternion rotation;
        axle.leftWheel.GetWorldPose(out position, out rotation);
        axle.visualLeftWheel.position = position;
        axle.visualLeftWheel.rotation = rotation;

        axle.rightWheel.GetWorldPose(out position, out rotation);
        axle.visualRightWheel.position = position;
        axle.visualRightWheel.rotation = rotation;
    }
}

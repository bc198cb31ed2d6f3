using UnityEngine;

/// <summary>
/// Optional driving aids: centre of mass, anti-spin torque, and a push that turns the heading
/// toward the nearest 90 degrees.
/// </summary>
public class StabilityAids : MonoBehaviour
{
    public Rigidbody mainRigidbody;             // main rigidbody to apply stability logic to

    public bool setCenterOfMass;                // If you include this option you can set the center of mass of the body
    public Vector3 centerOfMass;

    public bool useAntiSpin;                    // You can activate or deactive the antispin feature here(NOT RECOMMENDED ON ARCADE RC)
    public float counterActRotate;              // amount of opputite torque to be applied to object as compensation or anti spin
    public float spinOutSens;                   // Speed threshold that will trigger the antispin

    public bool useAutoStraight;
    public float goingStraightSens;
    public float keepStraightForce;
    public float speedForceIncrease;
    private bool jumping;

    public InputHandler userInput;
    public Transform normalRotation;

    // Use this for initialization
    void Start ()
    {
        if(setCenterOfMass)
            mainRigidbody.centerOfMass = centerOfMass;
    }

    // Update is called once per frame
    void Update() 
    {
        Vector3 dir = mainRigidbody.transform.TransformDirection(Vector3.down);
        // The ray is 1 unit long, pointing down in the car's own space. No hit means the car
        // counts as airborne, which blocks auto-straightening.
        if (Physics.Raycast(mainRigidbody.transform.position, dir, 1))
            jumping = false;
        else
            jumping = true;
    }

    void FixedUpdate () 
    {
        Vector3 localAngVel = transform.InverseTransformDirection(mainRigidbody.angularVelocity); // These two convert the rotation vector to local space
        float turnRate = localAngVel.y;                                                           // Then the y-axis on the local vector contains the turn rate we need

        if (useAntiSpin) 
        {
            // The torque is turnRate * counterActRotate about local up. It opposes the spin only
            // when counterActRotate is negative.
            if (turnRate > spinOutSens || turnRate < -spinOutSens)
                mainRigidbody.AddRelativeTorque(Vector3.up * (turnRate * counterActRotate));
        }

        // Straightening only applies with steering near zero, throttle above 0.1, a slow turn, and
        // the car on the ground.
        if (useAutoStraight && Mathf.Abs(userInput.axis2) < 0.1f && Mathf.Abs(turnRate) < goingStraightSens && Mathf.Abs(userInput.axis1) > 0.1f && !jumping)
        {
            // The heading snaps to the nearest multiple of 90. For example, 100 gives 90 with dif
            // 10, and 358 gives 360 with dif -2. Force scales with speed, so it is zero when
            // stopped.
            float dir = Mathf.Round(normalRotation.eulerAngles.y / 90) * 90;
            float dif = (normalRotation.eulerAngles.y) - dir;

            float c = (mainRigidbody.velocity.magnitude * speedForceIncrease);
            print(c);
            mainRigidbody.AddRelativeTorque(Vector3.up * (keepStraightForce * dif * c));
        }
    }
}

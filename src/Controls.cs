/*
 * Drives a physics car. Start applies the saved part choices to meshes, colliders and chassis
 * objects, then finds the steering joints and wheels by name. Update reads ground and flip rays
 * and the InputHandler axes, sets steering targets and updates the helper and flip flags.
 * FixedUpdate turns those flags and axes into torques and forces on the main body, the drift body
 * and the wheels. Invoke callbacks re-enable the steering helpers and flipping after a delay.
 */
using UnityEngine;
using UnityEngine.UI;

public class Controls : MonoBehaviour 
{
	/// <summary>
	/// Per-chassis values, indexed by currentChassis, used as each wheel's max angular velocity.
	/// </summary>
	public float[] speeds;
	/// <summary>
	/// Per-chassis ground ray length; no hit within it sets jumping.
	/// </summary>
	public float[] groundRayLength;
	public float motorForce;
	public float steeringAngle;
	public float speedSteerDamp;
	public float baseAnalogSpeed;
	public float analogReturnSpeed;
	public float throttleRotation;
	public float brakeForce;
	public Vector3 lowerCenterOfMass;
	/// <summary>
	/// Throttle copied from InputHandler each Update; a negative value brakes while moving along
	/// local +z on the ground.
	/// </summary>
	[HideInInspector]
	public float axis1;
	/// <summary>
	/// Steering copied each Update; it scales hub angle, drift angle, steer help and airborne roll.
	/// </summary>
	[HideInInspector]
	public float axis2;
	bool PC;
	public Rigidbody mainRigidbody;
	public Rigidbody driftController;

	public MeshFilter bodyFilter;
	public MeshFilter spoilerFilter;
	public MeshFilter[] rimFilters;
	public MeshCollider bodyCollider;
	public MeshCollider spoilerCollider;

	public CarParts carParts;

	public GameObject[] carTypes;

	public GameObject gas;
	public GameObject brake;
	public GameObject right;
	public GameObject left;

	/// <summary>
	/// Filled by StartCar in the order FR, FL, BR, BL; all four get motor torque.
	/// </summary>
	private Rigidbody[] wheels = new Rigidbody[4];
	private ConfigurableJoint[] steeringHubs = new ConfigurableJoint[2];
	public Transform normalRotation;
	public float keepStraightForce;
	public float goingStraightSens;
	public float speedforceIncrease;
	public float counterActRotate;
	public float cARSteering;
	public float cARSpeedMult;
	public float steerHelp;
	public float steerHelpMult;
	public float driftAmount;
	public float driftSens;
	public float slideDampen;
	public float letOffResetTime;
	public float flipOverForce;
	public float flipOverUp;
	/// <summary>
	/// Gates the steering helpers in FixedUpdate; cleared on letting off steering, restored by
	/// SetHelpers or fresh steering.
	/// </summary>
	bool canHelp = true;
	/// <summary>
	/// Cleared when a flip starts; while false and upside down, FixedUpdate applies flip forces
	/// until SetFlip runs 0.8 s later.
	/// </summary>
	bool canFlip = true;
	public bool jumping;
	public bool upsideDown;
	public PhysicMaterial normal;
	public PhysicMaterial slide;

	public ConfigurableJoint driftRotater;
	public LayerMask layerMask;

	public InputHandler input;

	public Transform debugDirection;
	public Transform debugDriftDirection;

	/// <summary>
	/// Previous frame's axis2, compared with the current one to detect letting off the steering.
	/// </summary>
	float lastAxis;

	Vector3 lastMouse;
	public float flipOverDelta;
	public GameObject flipOverAnim;
	Vector2 screenHalf;
	bool passMid;
	Vector3 delta;
	int currentCar;
	int currentChassis;

	void Start () 
	{
		screenHalf = new Vector2(Screen.width/2, Screen.height/2);
		LoadParts();
		StartCar();
	}
	/// <summary>
	/// Reads the saved car index, then per-car keys prefixed with it; e.g. car 2 reads "2bodyType",
	/// and a missing key gives 0, the first entry. Only the chosen chassis object is left active.
	/// </summary>
	void LoadParts()
	{
		currentCar = PlayerPrefs.GetInt("currentCar");
		currentChassis = PlayerPrefs.GetInt(currentCar + "chassisType");
		int body = PlayerPrefs.GetInt(currentCar + "bodyType");
		int spoiler = PlayerPrefs.GetInt(currentCar + "spoilerType");
		int rims = PlayerPrefs.GetInt(currentCar + "rimType");

		bodyFilter.mesh = carParts.bodies[body];
		bodyCollider.sharedMesh = carParts.bodies[body];
		spoilerFilter.mesh = carParts.spoilers[spoiler];
		spoilerCollider.sharedMesh = carParts.spoilers[spoiler];
		foreach(MeshFilter filt in rimFilters)
		{
			filt.mesh = carParts.rims[rims];
		}
		foreach(GameObject obj in carTypes)
		{
			obj.SetActive(false);
		}
		carTypes[currentChassis].SetActive(true);
	}
	/// <summary>
	/// Parses "r,g,b" into an opaque colour; an empty string gives white.
	/// </summary>
	Color StringToCol(string str)
	{
		Color col = Color.white;
		if(str != string.Empty)
		{
			string[] strings = str.Split(',');
			col = new Color(float.Parse(strings[0]), float.Parse(strings[1]), float.Parse(strings[2]), 1);
		}
		return col;
	}
	/// <summary>
	/// Runs after LoadParts, since the wheel speed caps are indexed by currentChassis.
	/// GameObject.Find only returns active objects, so the names resolve inside the chassis
	/// LoadParts activated.
	/// </summary>
	void StartCar()
	{
		steeringHubs[0] = GameObject.Find("FLSteering").GetComponent<ConfigurableJoint>();
		steeringHubs[1] = GameObject.Find("FRSteering").GetComponent<ConfigurableJoint>();
		wheels[0] = GameObject.Find("TireFR").GetComponent<Rigidbody>();
		wheels[1] = GameObject.Find("TireFL").GetComponent<Rigidbody>();
		wheels[2] = GameObject.Find("TireBR").GetComponent<Rigidbody>();
		wheels[3] = GameObject.Find("TireBL").GetComponent<Rigidbody>();
		foreach(Rigidbody wheel in wheels)
		{
			wheel.maxAngularVelocity = speeds[currentChassis];
		}
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			PC = false;
		}
		else
		{
			PC = true;
		}
		// Shifts both bodies' centre of mass by lowerCenterOfMass once at start.
		mainRigidbody.centerOfMass = mainRigidbody.centerOfMass + lowerCenterOfMass;
		driftController.centerOfMass = driftController.centerOfMass + lowerCenterOfMass;
	}

	/// <summary>
	/// Only when the body collider has no Rigidbody of its own: upside down gets the normal
	/// material, upright gets slide.
	/// </summary>
	void ChangeMat()
	{
		if(!bodyCollider.GetComponent<Rigidbody>())
		if(upsideDown)
		{
			bodyCollider.sharedMaterial = normal;
		}
		else
		{
			bodyCollider.sharedMaterial = slide;
		}
	}
	void Update()
	{
		// The ground ray runs along local back; the flip check uses the opposite direction plus
		// local up and down.
		Vector3 raycastDirection = transform.TransformDirection(Vector3.back);
		Vector3 raycastDirectionUpDown = transform.TransformDirection(Vector3.up);
		if (Physics.Raycast(transform.position, raycastDirection, groundRayLength[currentChassis], layerMask)) 
		{
			jumping = false;
		}
		else
		{
			jumping = true;
		}
		bool beforeFlip = upsideDown;
		// Upside down holds only when a hit lies within 1 unit along local forward, opposite the
		// ground ray.
		if(Physics.Raycast(transform.position, -raycastDirection, 1, layerMask) && (Physics.Raycast(transform.position, -raycastDirection, 1, layerMask) || 
			Physics.Raycast(transform.position, raycastDirectionUpDown, 1, layerMask) || Physics.Raycast(transform.position, -raycastDirectionUpDown, 1, layerMask)))
		{
			upsideDown = true;
		}
		else
		{
			upsideDown = false;
		}
		// Materials swap only when the upside-down state changes, not every frame.
		if(beforeFlip != upsideDown)
			ChangeMat();
		axis1 = input.axis1;
		axis2 = input.axis2;
		foreach(ConfigurableJoint hub in steeringHubs)
		{
			// Both front hubs aim at steeringAngle × axis2 about local z; e.g. 30 × -0.5 gives -15
			// degrees.
			hub.targetRotation = Quaternion.Euler(new Vector3(0, 0, steeringAngle * axis2));
		}
		// Releasing steering from past 0.5 either way turns off the helpers for letOffResetTime
		// seconds. Steering past 0.1 turns them back on sooner.
		if(Mathf.Abs(lastAxis) > 0.5f && Mathf.Abs(axis2) < 0.5f)
		{
			Invoke("SetHelpers", letOffResetTime);
			canHelp = false;
		}
		if(Mathf.Abs(axis2) > 0.1f)
		{
			canHelp = true;
		}
		lastAxis = axis2;
		if(Input.GetMouseButtonDown(0))
		{
			// Gives a zero delta on the press frame instead of the distance from the previous
			// touch.
			lastMouse = Input.mousePosition;
		}
		if(upsideDown)
		{
			if(canFlip)
				delta = lastMouse - Input.mousePosition;
			if(!flipOverAnim.activeSelf)
				flipOverAnim.SetActive(true);

			// A swipe faster than flipOverDelta per frame arms the flip.
			if(delta.magnitude > flipOverDelta && canFlip)
			{
				passMid = true;
			}

			// Fires only with both input axes idle, after a swipe, with the button still down;
			// passMid clears either way.
			if(!input.onAxis1 && !input.onAxis2 && passMid && canFlip)
			{
				if(upsideDown && Input.GetMouseButton(0))
				{
					canFlip = false;
					Invoke("SetFlip", 0.8f);
				}
				passMid = false;
			}

		}
		else if(flipOverAnim.activeSelf)
			flipOverAnim.SetActive(false);
		lastMouse = Input.mousePosition;
	}
	void SetHelpers()
	{
		canHelp = true;
	}
	void SetFlip()
	{
		canFlip = true;
	}
	void FixedUpdate()
	{
		// While a flip runs, rolls the drift body about local x and lifts it.
		if(!canFlip && upsideDown)
		{
			driftController.AddRelativeTorque(Vector3.right * flipOverForce);
			driftController.AddForce(Vector3.up * flipOverUp);
		}

		Vector3 localAngularVelocity = transform.InverseTransformDirection(driftController.angularVelocity);
		float angVel = localAngularVelocity.z;

		// Speed-scaled factor so the counter-torques below grow with speed.
		float mag = driftController.velocity.magnitude * cARSpeedMult;

		float velocityHeading = Quaternion.FromToRotation(Vector3.forward, mainRigidbody.velocity.normalized).eulerAngles.y;

		float driftAngle = axis2 * driftAmount * mainRigidbody.velocity.magnitude;

		if(canHelp)
		{
			// Near-centred steering counters spin with counterActRotate; otherwise cARSteering
			// scales it, both times speed × local-z spin.
			if(Mathf.Abs(axis2) < 0.2f)
			{
				driftController.AddRelativeTorque(Vector3.forward * (mag * angVel * counterActRotate));
			}
			else 
			{
				driftController.AddRelativeTorque(Vector3.forward * (mag * angVel * cARSteering));
			}
			if(!jumping)
			{
				// The drift joint leans by axis2 × driftAmount × speed; e.g. 1 × 2 × 10 gives 20
				// degrees.
				driftRotater.targetRotation = Quaternion.Euler(Vector3.right * driftAngle);

				float powah = (driftController.velocity.magnitude * steerHelpMult);
				driftController.AddRelativeTorque(Vector3.forward * axis2 * steerHelp * powah);

				// The force along local y scales with the velocity on that same axis, with
				// slideDampen setting its sign and strength.
				float forward = mainRigidbody.transform.InverseTransformDirection(mainRigidbody.velocity).y;
				mainRigidbody.AddRelativeForce(Vector3.up * forward * slideDampen);
			}
			// Straight-line assist: with steering under 0.05, low spin, throttle over 0.1 and on
			// the ground, torque acts on the heading's offset from the nearest multiple of 90
			// degrees.
			if(Mathf.Abs(axis2) < 0.05f && Mathf.Abs(angVel) < goingStraightSens && Mathf.Abs(axis1) > .1f && !jumping)
			{
				// E.g. heading 100 rounds to 90 for desRot 10, and heading 260 rounds to 270 for
				// desRot -10.
				float nRot = Mathf.Round(normalRotation.eulerAngles.y/90) * 90;
				float desRot = (normalRotation.eulerAngles.y - nRot);
				float speedMult = mainRigidbody.velocity.magnitude * speedforceIncrease;
				driftController.AddRelativeTorque(Vector3.forward * ((keepStraightForce * desRot) * speedMult));
			}
		}

		debugDirection.eulerAngles = Vector3.up * velocityHeading;
		// Past driftSens, the drift marker adds the drift angle to the velocity heading.
		if(Mathf.Abs(axis2) > driftSens)
		{
			debugDriftDirection.eulerAngles = Vector3.up * (velocityHeading + driftAngle);
		}
		else
		{
			debugDriftDirection.eulerAngles = Vector3.up * velocityHeading;
		}

		// Throttle always adds torque about local up, grounded or not.
		mainRigidbody.AddRelativeTorque(Vector3.up * (throttleRotation * axis1));
		// When airborne and upright, steering rolls both bodies about local z at twice
		// throttleRotation.
		if(jumping && !upsideDown)
		{
			mainRigidbody.AddRelativeTorque(Vector3.forward * (throttleRotation * axis2 * 2));
			driftController.AddRelativeTorque(Vector3.forward * (throttleRotation * axis2 * 2));
		}

		if(axis1 != 0)
		{
			for(int i = 0; i < wheels.Length; i++)
			{
				// Negated so positive throttle turns each wheel by -motorForce about its local up.
				wheels[i].AddRelativeTorque(Vector3.up * -motorForce * axis1);
			}
		}
		Vector3 localVel = transform.InverseTransformDirection(mainRigidbody.velocity);
		// Brakes only on the ground with negative throttle and positive local z speed, pushing
		// along local right by brakeForce × -axis1.
		if(!jumping && axis1 < 0 && localVel.z > 0)
		{
			mainRigidbody.AddRelativeForce(Vector3.right * brakeForce * -axis1);
		}
	}
}

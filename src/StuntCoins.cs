/*
 * Awards coins for drifts and flips. Drift points build while the sideways speed exceeds
 * driftThreshold on the ground, and they are banked when the drift ends. Flips are counted in the
 * air against the rotation at takeoff and are paid on landing. Each payout rewrites "Coins" as the
 * Start balance plus the rounded running total, so repeated writes never stack.
 */
using UnityEngine;

public class StuntCoins : MonoBehaviour {

    public Controls controls;
    public Transform mainTrans;
    public Rigidbody mainRigid;

    public float driftThreshold;
    public float driftPointMult;
    public float flipPointMult;

    public float currentDrift;
    public float driftPoints;
    public float flipPoints;
    public float totalEarned;

    private float airRotation;
    private Quaternion jumpRotation;
    private bool didStunt;
    private int stunts;

    public GameObject textDisplay;
    public TextMesh infoText;
    public TextMesh coinText;

    /// <summary>
    /// Baseline balance; every payout is added to this value, not to the current stored coins.
    /// </summary>
    private int startCoins;
    
	// Use this for initialization
	void Start () {
        startCoins = PlayerPrefs.GetInt("Coins");
	}
	
	// Update is called once per frame
	void Update () {
        // The threshold is compared against the sideways velocity. The car stands at -90 on x, so
        // its local y lies flat across it.
        float sideSpeed = mainTrans.InverseTransformDirection(mainRigid.velocity).y;
        if ((sideSpeed > driftThreshold || sideSpeed < -driftThreshold) && !controls.jumping)   // Drifting
        {
            // Points grow with time and sideways speed; for example, a speed of 4 with
            // driftPointMult 0.5 earns 2 points per second.
            currentDrift += (Time.deltaTime * Mathf.Abs(sideSpeed) * driftPointMult);
            CancelInvoke("ClearText");
            textDisplay.SetActive(true);
            infoText.text = "Drift!";
            coinText.text = string.Empty + (totalEarned + Mathf.Round(currentDrift * 100) / 100);
        }
        else if (infoText.text.Contains("Drift"))
        {
            // Moves the finished drift into driftPoints and zeroes it, so later passes through
            // this branch add nothing.
            driftPoints += currentDrift;
            currentDrift = 0;
            totalEarned = flipPoints + Mathf.Round(driftPoints);
            PlayerPrefs.SetInt("Coins", startCoins + Mathf.RoundToInt(totalEarned));
            infoText.text = "Drift!";
            coinText.text = string.Empty + totalEarned;
            Invoke("ClearText", 1);
        }
        

        if (controls.jumping)    // Flips
        {
            // The angle from the takeoff rotation is 0 to 180. Passing 170 and then dropping below
            // 100 counts as one flip.
            airRotation = Quaternion.Angle(jumpRotation, mainTrans.rotation);
            if (airRotation > 170)
                didStunt = true;
            if (didStunt && airRotation < 100)
            {
                didStunt = false;
                stunts++;
            }
            // Landing upside down in the air cancels the flips counted so far.
            if (controls.upsideDown)
            {
                didStunt = false;
                stunts = 0;
            }
            
        }
        else
        {
            if (stunts != 0)
            {
                // On landing, for example, two flips with flipPointMult 5 add 10.
                flipPoints += stunts * flipPointMult;
                totalEarned = flipPoints + Mathf.Round(driftPoints);
                PlayerPrefs.SetInt("Coins", startCoins + Mathf.RoundToInt(totalEarned));
                CancelInvoke("ClearText");
                textDisplay.SetActive(true);
                infoText.text = "Stunt!";
                coinText.text = string.Empty + totalEarned;
                Invoke("ClearText", 1);
                stunts = 0;
            }
            // Refreshed on every grounded frame, so in the air it holds the takeoff orientation.
            jumpRotation = mainTrans.rotation;
        }
	}

    /// <summary>
    /// Invoked one second after a display; CancelInvoke before each new display restarts that
    /// delay.
    /// </summary>
    void ClearText()
    {
        textDisplay.SetActive(false);
    }
}

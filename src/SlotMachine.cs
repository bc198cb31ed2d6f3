/*
 * Runs a slot-machine minigame that is paid for with the "Coins" value in PlayerPrefs. Update
 * turns a downward mouse drag into handle rotation. Once the handle passes 65 degrees, it charges
 * slotCost and starts the PlaySlots coroutine. The coroutine only sets the spin1, spin2, spin3 and
 * spinBG flags and the final disc angles, and Update does the per-frame rotation those flags ask
 * for. The spinning and winning flags gate input: there is no pull while the discs run, and a
 * click must dismiss a win before the next drag.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class SlotMachine : MonoBehaviour {
    // Transforms that will be rotated player conrolled or not
    public Transform handle;
    public Transform disc1;
    public Transform disc2;
    public Transform disc3;

    // maths variables, speed of slot discs, and the diffrnce between controlls input to make handle rotate.
    public float discSpinSpeed;  
    /// <summary>
    /// Random.Range(0, winRatio) must return 1 to force a win, so winRatio 5 gives one chance in
    /// five, and a value of 1 or less never forces one.
    /// </summary>
    public int winRatio, slotCost, adEarn, coinWin;
      
          
          
    /// <summary>
    /// Screen y of the latest press; drag distance is measured from here.
    /// </summary>
    private float clickPos;
    private float diff;

    /// <summary>
    /// Set by PlaySlots and read by Update, which does the per-frame rotation of each disc and of
    /// the win background.
    /// </summary>
    private bool spin1, spin2, spin3, spinning, spinBG;
    private bool winning;

    // Jackpot types/ rewards
    public int[] jackPotTypes;
    /// <summary>
    /// Jackpot values of the three stopped discs; a win needs all three to be equal.
    /// </summary>
    private int pot1, pot2, pot3;

    // Reward Pool
    public CarParts parts;

    // What the user sees 
    public Text coinText, cost, earn, winCoin;
    public GameObject winMenu, buyMenu;
    public Transform winBG;

    // Reward mesh filters meshes
    public MeshFilter rimReward;
    public MeshFilter spoilerReward;
    public MeshFilter bodyReward;

    // Reward coins/body
    public GameObject coinReward;

    //Sound
    public AudioSource audio;
    public AudioClip pull, spin, win, lose;

    void Start () {
        cost.text = "Cost:      " + slotCost ;
        earn.text = "Earn     " + adEarn;
        winCoin.text = coinWin + "X";
        coinText.text = string.Empty + PlayerPrefs.GetInt("Coins");
    }

    void Update () {
        if (Input.GetMouseButtonDown(0))
        {
            // A press while a win is shown hides the menu and every reward model. Scaling to zero
            // and calling Rewind let the menu animation replay from its start on the next win.
            if (winning)
            {
                winMenu.SetActive(false);
                winMenu.transform.localScale = Vector3.zero;
                winMenu.GetComponent<Animation>().Rewind();

                rimReward.transform.parent.gameObject.SetActive(false);
                bodyReward.gameObject.SetActive(false);
                spoilerReward.gameObject.SetActive(false);
                coinReward.gameObject.SetActive(false);
                winning = false;
                spinBG = false;
            }
            clickPos = Input.mousePosition.y;
        }
        if (Input.GetMouseButton(0) && !spinning && !winning && !buyMenu.activeSelf)
        {
            // Downward drag as a fraction of screen height. The handle sits at 20 degrees plus 100
            // per unit, so a drag of just over 45% of the screen passes the 65-degree trigger.
            diff = (clickPos - Input.mousePosition.y) / Screen.height;
            if(diff > 0)
                handle.localEulerAngles = Vector3.right * (20 + diff * 100);
        }
        else
            handle.localEulerAngles = new Vector3(Mathf.Lerp(handle.localEulerAngles.x, 20, Time.deltaTime * 7), 0, 0);

        if (handle.localEulerAngles.x > 65 && !spinning)
        {
            if (PlayerPrefs.GetInt("Coins") >= slotCost)
            {
                // StartCoroutine runs PlaySlots up to its first yield at once, so spinning is
                // already true and this branch cannot fire again on the next frame.
                StartCoroutine(PlaySlots());
                PlayerPrefs.SetInt("Coins", PlayerPrefs.GetInt("Coins") - slotCost);
                coinText.text = string.Empty + PlayerPrefs.GetInt("Coins");
            }
            else
            {
                // With too few coins the buy menu opens; the isPlaying check keeps the lose clip
                // from restarting every frame while the handle stays past 65.
                buyMenu.SetActive(true);
                if(!audio.isPlaying)
                    audio.PlayOneShot(lose);
            }
        }
        if (spin1)
            disc1.Rotate(Vector3.right * discSpinSpeed * Time.deltaTime);
        if (spin2)
            disc2.Rotate(Vector3.right * discSpinSpeed * Time.deltaTime);
        if (spin3)
            disc3.Rotate(Vector3.right * discSpinSpeed * Time.deltaTime);
        if (spinBG)
            winBG.Rotate(Vector3.forward * Time.deltaTime * 12);
    }

    /// <summary>
    /// Starts the discs half a second apart and stops them half a second apart, so each one lands
    /// in turn.
    /// </summary>
    IEnumerator PlaySlots()
    {
        Analytics.instance.UpdateValue("Played Slots");
        spinning = true;
        audio.PlayOneShot(pull);
        yield return new WaitForSeconds(0.5f);
        spin1 = true;
        audio.PlayOneShot(spin);
        yield return new WaitForSeconds(0.5f);
        spin2 = true;
        audio.PlayOneShot(spin);
        yield return new WaitForSeconds(0.5f);
        spin3 = true;
        audio.PlayOneShot(spin);
        yield return new WaitForSeconds(0.5f);

        // A forced win reuses one index for all three discs; otherwise each disc draws its own, so
        // a match can still happen by chance.
        bool willWin = Random.Range(0, winRatio) == 1 ? true : false;
        print(willWin);
        int rand = 0;
        if(willWin)
            rand = Random.Range(0, 6);

        spin1 = false;
        if (!willWin)
            rand = Random.Range(0, 6);
        // Until FirstSlot is written at the end, every disc stops on index 0, so the first play
        // always matches on jackPotTypes[0].
        if (PlayerPrefs.GetInt("FirstSlot") != 1)
            rand = 0;

        // Six faces 60 degrees apart: index 0 to 5 maps to 30 to 330 degrees. jackPotTypes needs
        // at least six entries.
        disc1.localEulerAngles = Vector3.right * (30 + 60 * rand);
        pot1 = jackPotTypes[rand];
        yield return new WaitForSeconds(0.5f);
        spin2 = false;
        if (!willWin)
            rand = Random.Range(0, 6);
        if (PlayerPrefs.GetInt("FirstSlot") != 1)
            rand = 0;

        disc2.localEulerAngles = Vector3.right * (30 + 60 * rand);
        pot2 = jackPotTypes[rand];
        yield return new WaitForSeconds(0.5f);
        spin3 = false;
        if (!willWin)
            rand = Random.Range(0, 6);
        if (PlayerPrefs.GetInt("FirstSlot") != 1)
            rand = 0;

        disc3.localEulerAngles = Vector3.right * (30 + 60 * rand);
        pot3 = jackPotTypes[rand];
        yield return new WaitForSeconds(0.2f);
        spinning = false;

        if (pot1 == pot2 && pot2 == pot3)
        {
            winning = true;
            audio.PlayOneShot(win);
            winMenu.SetActive(true);
            winMenu.GetComponent<Animation>().Play();
            spinBG = true;

            int itemID = 0;
            string itemName = string.Empty;

            if (pot1 == 1) // Body reward
            {
                // Parts are drawn from index 1 up, so element 0 of each array is never won.
                itemID = Random.Range(1,parts.bodies.Length);
                itemName = "body";
                bodyReward.mesh = parts.bodies[itemID];
                bodyReward.gameObject.SetActive(true);
            }
            else if (pot1 == 2) // RIM reward
            {
                itemID = Random.Range(1, parts.rims.Length);
                itemName = "rim";
                rimReward.mesh = parts.rims[itemID];
                rimReward.transform.parent.gameObject.SetActive(true);
            }
            else if (pot1 == 3) // Spoiler reward
            {
                itemID = Random.Range(1, parts.spoilers.Length);
                itemName = "spoiler";
                spoilerReward.mesh = parts.spoilers[itemID];
                spoilerReward.gameObject.SetActive(true);
            }
            else if (pot1 == 4) // Coin reward
            {
                // A coin win adds coinWin to the balance and records the key "coin stack0".
                itemID = 0;
                itemName = "coin stack";
                coinReward.SetActive(true);
                PlayerPrefs.SetInt("Coins", PlayerPrefs.GetInt("Coins") + coinWin);
                coinText.text = string.Empty + PlayerPrefs.GetInt("Coins");
            }
            // Marks the prize as owned under its name plus index; for example, "rim3" is set to 1.
            PlayerPrefs.SetInt(itemName + itemID, 1);
            print("You won a new " + itemName + ", part number:" + itemID);
        }
        else 
        {
            print("You didnt win :(");
            audio.PlayOneShot(lose);
        }
        PlayerPrefs.SetInt("FirstSlot", 1);
    }

    /// <summary>
    /// Closes an open buy menu first; only when it is already closed does it set FromGame and load
    /// scene 0.
    /// </summary>
    public void Back()
    {
        if (buyMenu.activeSelf)
        {
            buyMenu.SetActive(false);
        }
        else
        {
            PlayerPrefs.SetInt("FromGame", 1);
            Application.LoadLevel(0);
        }
    }
}

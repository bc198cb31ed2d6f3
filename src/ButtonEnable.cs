/*
 * Activates or deactivates target on Click, according to enable.
 */
using UnityEngine;

public class ButtonEnable : MonoBehaviour {

    public GameObject target;
    public bool enable;

    public void Click() {
        target.SetActive(enable);
    }
}

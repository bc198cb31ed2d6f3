/*
 * Each time this is enabled, points lookTarget at the camera camSetting currently has selected.
 */
using UnityEngine;

public class SetFlipAnimCam : MonoBehaviour {
    public CamSwitcher camSetting;
    public LookAtWithOffset lookTarget;

    void OnEnable() {
        lookTarget.target = camSetting.cameras[camSetting.current].transform;
    }
}

/*
 * Shares a message naming the loaded level's title through SharingSystem, then hides its own
 * object.
 */
using UnityEngine;

public class LevelShareMenu : MonoBehaviour {

    public SharingSystem share;
    public LoadLevel levelLoader;

    public void Click()
    {
        share.Share("Play my track '" + levelLoader.thisLevel.title + "' in ReCharge RC! ");
        gameObject.SetActive(false);
    }

}

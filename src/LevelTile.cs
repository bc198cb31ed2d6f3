/*
 * Holds a downloaded level tile's texts, button and its index into the list.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelTile : MonoBehaviour {

    public Text Name;
    public Text Title;
    public Text Rating;
    [HideInInspector]
    public int levelNumber;
    public GameObject downloadButton;
}

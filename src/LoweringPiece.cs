/*
 * Shows side walls on a track piece wherever it sits lower than a neighbouring cell, reading
 * heights from the LevelHandler's LoadLevel grid.
 */
using UnityEngine;

public class LoweringPiece : MonoBehaviour {

    public Transform[] walls;

    LoadLevel level;

    void Start()
    {
        level = GameObject.FindWithTag("LevelHandler").GetComponent<LoadLevel>();
    }

    /// <summary>
    /// Walls 3, 1, 0 and 2 face the previous cell, the next cell, the row before and the row after;
    /// each gets this height minus the neighbour's.
    /// </summary>
    public void SetEdges(int index)
    {
        if(level == null)
             level = GameObject.FindWithTag("LevelHandler").GetComponent<LoadLevel>();

        float height = level.thisLevel.levelPieces[index].height;
        SetHeight(3, height - level.thisLevel.levelPieces[index - 1].height);
        SetHeight(1, height - level.thisLevel.levelPieces[index + 1].height);
        SetHeight(0, height - level.thisLevel.levelPieces[index - level.gridSize].height);
        SetHeight(2, height - level.thisLevel.levelPieces[index + level.gridSize].height);
            
    }

    /// <summary>
    /// A negative difference means the neighbour is higher, so that wall is shown, pushed and
    /// stretched along local z: difference -2 gives position (0,0,2) and scale (1,1,3).
    /// </summary>
    public void SetHeight(int i, float height)
    {
        if (height == 0 || height > 0)
        {
            walls[i].gameObject.SetActive(false);
        }
        else
        {
            walls[i].gameObject.SetActive(true);
            walls[i].localPosition = Vector3.forward * -height;
            walls[i].localScale = Vector3.one + Vector3.forward * -height;
        }
    }
}

using UnityEngine;

[System.Serializable]
public class LevelPiece
{
	public int basePiece;//index of base type
	public int modifier; // -1 if there isnt one
	public int rotation;
	public float height;
	public float scale;
    /// <summary>
    /// True when this piece carries a checkpoint marker.
    /// </summary>
    public bool isCheckpoint;
}

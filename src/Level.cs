using UnityEngine;

/// <summary>
/// A saved track: one LevelPiece per grid cell, its title, its creator and the world it is set in.
/// </summary>
[System.Serializable]
public class Level
{
	public LevelPiece[] levelPieces;
	public string title = string.Empty;
	public string creator = string.Empty;
	public int worldType;
}

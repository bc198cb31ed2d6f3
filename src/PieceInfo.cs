/*
 * Holds a track piece's numbers and its linked mod and height-extender objects.
 */
using UnityEngine;

public class PieceInfo : MonoBehaviour {
	public int number, pieceType;
	public int modType;
	public GameObject mod, heightExtender;
}

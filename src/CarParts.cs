/*
 * Catalogs of body, rim and spoiler meshes and titled decal texture groups, picked by index.
 */
using UnityEngine;
using System;

public class CarParts : MonoBehaviour
{
	public Mesh[] bodies;
	public Mesh[] rims;
	public Mesh[] spoilers;

	[Serializable]
	public struct decalGroup
	{
		public string groupTitle;
		public Texture2D[] textures;
	}
	public decalGroup[] decals;
}

using UnityEngine;

public class TextureScroll : MonoBehaviour {

    public float animationRate  = 0.2f;             // indicates the speed between the animation
    public string textureName   = "_MainTex";       // this indicate what texture property we will be modifying.
    public int materialIndex;
    public float offsetAmount;
    public Renderer renderer;
    private Vector2 offset;
    private Vector2 uvOffset = Vector2.zero;        // store the current calculated offset for the texture
 
    // Use this for initialization
    void Start () 
	{
		// MoveTex runs every animationRate seconds. Scroll speed is offsetAmount / animationRate,
		// for example 0.05 / 0.2 = 0.25 UV per second.
		InvokeRepeating("MoveTex", 0, animationRate);	
	}

	// This method is used to update the texture if we have assigned a material with a sclling texture
    void MoveTex() 
	{
        offset.x += offsetAmount;
        // Wraps at 1, so the offset stays in [0, 1).
        if (offset.x >= 1.0F)
            offset.x = 0;

        // materialIndex must be within the renderer's material count.
        renderer.materials[materialIndex].SetTextureOffset(textureName, offset);
    }
}

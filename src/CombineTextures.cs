/*
 * Tints decal layers onto a runtime copy of the blank texture and shows the result on the car
 * material. Start creates that copy, and SetTextures rebuilds it by resetting to blank and then
 * calling AddTex once per entry of the parallel lists groups, layers and colors.
 */
using UnityEngine;
public class CombineTextures : MonoBehaviour
{

    public Texture2D blank;
    Texture2D tex1;

    public System.Collections.Generic.List<int> groups;
    public System.Collections.Generic.List<int> layers;
    public System.Collections.Generic.List<Vector3> colors;
    public Material carColor;

    public CarParts parts;

    void Start()
    {        
        tex1 = new Texture2D(blank.width, blank.height, TextureFormat.ARGB32, false);
        tex1.wrapMode = TextureWrapMode.Clamp;

        tex1.SetPixels(blank.GetPixels(0));
        tex1.Apply();

        carColor.mainTexture = tex1;

    }

    public void SetTextures()
    {

        // Resetting first keeps earlier calls' decals from piling up.
        tex1.SetPixels(blank.GetPixels(0));
        tex1.Apply();

        // Index i reads all three lists, so layers and colors need at least groups.Count entries.
        for (int i = 0; i < groups.Count; i++)
        {
            AddTex(tex1, groups[i], layers[i], colors[i]);
        }
    }

    void AddTex(Texture2D baseTex, int group, int t2, Vector3 rgb)
    {
        Color[] data1 = baseTex.GetPixels(0); //get the data from the texture map  
        Color[] data2 = parts.decals[group].textures[t2].GetPixels(0); //get the data from the texture map 
        Color color = new Color(rgb.x, rgb.y, rgb.z, 1f);

        for (var i = 0; i < data1.Length; ++i)
        {
            if (data2[i].a != 0)
            {
                var newColor = color;
                if (data1[i].a > 0)
                {
                    // Decal alpha 0.75 gives t = 0.25, so the pixel becomes 75% tint and 25%
                    // existing color.
                    newColor = Color.Lerp(color, data1[i], 1 - data2[i].a);
                }
                // Alphas add and clamp, so 0.6 + 0.7 gives 1.
                data1[i] = new Color(newColor.r, newColor.g, newColor.b, Mathf.Clamp01(data1[i].a + data2[i].a));
            }
        }

        tex1.SetPixels(data1);
        tex1.wrapMode = TextureWrapMode.Clamp;
        tex1.Apply();

        carColor.mainTexture = tex1;
    }
}

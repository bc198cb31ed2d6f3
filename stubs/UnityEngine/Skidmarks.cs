// Stand-in for the engine's sample skid-mark asset: marks kept in a ring buffer, each linked to the
// one before it in its strip.
using UnityEngine;

public class Skidmarks : MonoBehaviour
{
    public int maxMarks = 1024;

    struct Mark
    {
        public Vector3 position, normal;
        public float intensity, width;
        public int lastIndex;
    }

    Mark[] marks;
    int next;

    /// <summary>Adds a mark and returns its index; lastIndex -1 starts a new strip.</summary>
    public int AddSkidMark(Vector3 pos, Vector3 normal, float intensity, int lastIndex, float width = 0.3f)
    {
        if (marks == null) marks = new Mark[maxMarks];
        if (intensity > 1) intensity = 1;
        if (intensity <= 0) return -1;
        int index = next;
        marks[index] = new Mark { position = pos + normal * 0.02f, normal = normal, intensity = intensity, width = width, lastIndex = lastIndex };
        next = (next + 1) % marks.Length;
        return index;
    }
}

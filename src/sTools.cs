/*
 * Serializable copies of Vector3 and Quaternion, such as the ones Replay stores, with static
 * methods that copy fields in both directions. Values are copied exactly, without normalizing or
 * rounding.
 */
using UnityEngine;

public class sTools : MonoBehaviour
{
    [System.Serializable]
    public struct sVector3
    {
        public float x, y, z;
    }

    public static sVector3 Positon(Vector3 vector)
    {
        sVector3 sV3 = new sVector3();
        sV3.x = vector.x;
        sV3.y = vector.y;
        sV3.z = vector.z;

        return sV3;
    }

    public static Vector3 Vector3(sVector3 vector)
    {
        Vector3 v = new Vector3();

        v.x = vector.x;
        v.y = vector.y;
        v.z = vector.z;

        return v;
    }

    [System.Serializable]
    public struct sQuaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;
    }

    /// <summary>
    /// Copies all four components as they are, so a quaternion that is not unit length stays that
    /// way.
    /// </summary>
    public static sQuaternion Rotation(Quaternion quat)
    {
        sQuaternion sQ = new sQuaternion();
        sQ.x = quat.x;
        sQ.y = quat.y;
        sQ.z = quat.z;
        sQ.w = quat.w;

        return sQ;
    }

    public static Quaternion Quaternion(sQuaternion quat)
    {
        Quaternion Q = new Quaternion();
        Q.x = quat.x;
        Q.y = quat.y;
        Q.z = quat.z;
        Q.w = quat.w;

        return Q;
    }
}

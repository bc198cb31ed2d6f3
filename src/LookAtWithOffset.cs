/*
 * Each frame aims this object at the target's position plus offset, then rewrites its Euler
 * angles, local or world per isLocal, as the angle times selectiveLook plus rotReverse on each
 * axis. A selectiveLook component of 0 pins that axis to rotReverse; 1 keeps the look-at angle.
 */
using UnityEngine;

public class LookAtWithOffset : MonoBehaviour
{
    public Transform target;
    public Vector3 offset;
    public Vector3 rotReverse;
    private Transform thisTransform;
    public Vector3 selectiveLook;
    public bool isLocal;

    void Start()
    {
        thisTransform = transform;


    }
    void Update()
    {
       
        thisTransform.LookAt(new Vector3(target.position.x + offset.x, target.position.y + offset.y, target.position.z + offset.z));
       
        if (isLocal)
            thisTransform.localEulerAngles = new Vector3(thisTransform.localEulerAngles.x * selectiveLook.x + rotReverse.x, thisTransform.localEulerAngles.y * selectiveLook.y + rotReverse.y, thisTransform.localEulerAngles.z * selectiveLook.z + rotReverse.z);
        else
            thisTransform.eulerAngles = new Vector3(thisTransform.eulerAngles.x * selectiveLook.x + rotReverse.x, thisTransform.eulerAngles.y * selectiveLook.y + rotReverse.y, thisTransform.eulerAngles.z * selectiveLook.z + rotReverse.z);
    }
}

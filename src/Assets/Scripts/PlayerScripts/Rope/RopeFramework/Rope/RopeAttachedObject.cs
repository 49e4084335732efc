using System;
using UnityEngine;

// an object that is attached to a rope via a joint
[Serializable]
public class RopeAttachedObject
{
    public GameObject go;
    public RopeAttachmentJointType jointType;
    public int jointIndex;
    /// <summary>
    /// Defaults to the z axis when left unchanged in the inspector.
    /// </summary>
    public Vector3 hingeAxis = Vector3.forward;
    public Joint jointRef;
}

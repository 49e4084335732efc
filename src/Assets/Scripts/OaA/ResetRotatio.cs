/*
 * Sets the object's world rotation back to zero every frame.
 */
using UnityEngine;

public class ResetRotatio : MonoBehaviour
{
    private void Update()
    {
        transform.eulerAngles = Vector3.zero;
    }
}

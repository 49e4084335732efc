/*
 * Destroys its GameObject once its local scale comes within 0.05 of the target scale vector.
 */
using UnityEngine;

public class DestroyAfterScale : MonoBehaviour
{
    public Vector3 scale;

    private void Start()
    {
    }

    private void Update()
    {
        if (Vector3.Distance(scale, transform.localScale) < 0.05f)
        {
            Destroy(base.gameObject);
        }
    }
}

/*
 * Four seconds after Start, removes the Rigidbody from its GameObject and then this component; the
 * object itself remains.
 */
using UnityEngine;

public class DestroyRigidBodyAfter4 : MonoBehaviour
{
    private float del;

    private void Start()
    {
        del = Time.time + 4f;
    }

    private void Update()
    {
        if (del < Time.time)
        {
            Destroy(rigidbody);
            Destroy(this);
        }
    }
}

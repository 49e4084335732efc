/*
 * Destroys its GameObject after a deadline checked each frame: 1.5 seconds after Start by default,
 * or the absolute time in del2 when manual is true.
 */
using UnityEngine;

public class DestroyAfterSomeTime : MonoBehaviour
{
    internal float del;
    internal float del2;
    internal bool manual;

    private void Start()
    {
        del = Time.time + 1.5f;
    }

    private void Update()
    {
        if (!manual)
        {
            if (del < Time.time)
            {
                Destroy(gameObject);
                Destroy(this);
            }
        }
        else if (del2 < Time.time)
        {
            Destroy(gameObject);
            Destroy(this);
        }
    }
}

/*
 * Destroys its GameObject once _time seconds have passed since Start, checking the deadline each
 * frame.
 */
using UnityEngine;

public class DestroyAfterSome : MonoBehaviour
{
    public float _time;
    private float kill;

    private void Start()
    {
        kill = Time.time + _time;
    }

    private void Update()
    {
        if (kill < Time.time)
        {
            Destroy(gameObject);
            Destroy(this);
        }
    }
}

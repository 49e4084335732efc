/*
 * After _time seconds, destroys its GameObject and spawns the effect numbered otherid at its
 * position.
 */
using UnityEngine;

public class DestroyAfterSomeWithOtherSFX : MonoBehaviour
{
    public float _time;
    public int otherid;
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
            // Destroy is deferred to the end of the frame, so the position can still be read here.
            Engine.instance.OtherEffect(transform.position, otherid);
        }
    }
}

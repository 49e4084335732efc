/*
 * Removes its GameObject on the first collision, playing a sound and an optional effect, and moves
 * the object into the named physics layer once its timer ticks.
 */
using UnityEngine;

public class DestroyOnCollision : MonoBehaviour
{
    public string CollisionLayerName;
    public int DestroyEffectIndex = -1;
    private bool destroy;
    private Timer ActivateCollisionLayer = new Timer(1f, false);

    private void Start()
    {
    }

    private void Update()
    {
        if (ActivateCollisionLayer.Tick(Time.deltaTime))
        {
            base.gameObject.layer = LayerMask.NameToLayer(CollisionLayerName);
        }
        // Destruction waits for the next Update; the flag also blocks repeated sounds and effects
        // from further contacts in the meantime.
        if (destroy)
        {
            Destroy(gameObject);
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (!destroy)
        {
            Debug.Log(string.Format("{0} Collided with {1}, destroying...", gameObject.name, collision.collider.gameObject.name));
            SFX.instance.PlaySound2("fart", false, Vector3.zero, Random.Range(2.5f, 2.6f));
            destroy = true;
            // An index of -1 means no effect is spawned.
            if (DestroyEffectIndex != -1)
            {
                Engine.instance.OtherEffect(base.transform.position, DestroyEffectIndex);
            }
        }
    }
}

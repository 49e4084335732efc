/*
 * Each new frame time, this casts a ray straight down from half a unit above the object, trying
 * the block layers before the village layers. It parents the object to the hit collider's parent,
 * or unparents it when nothing lies below.
 */
using UnityEngine;

public class RaycastParent : MonoBehaviour
{
    private float del = 0;
    public bool loot = false;

    void Update()
    {
        if (del < Time.time)
        {
            del = Time.time;
            RaycastHit hit = new RaycastHit();

            // check floor
            if (Physics.Raycast(transform.position + new Vector3(0, 0.5f, 0f), -Vector3.up, out hit, Mathf.Infinity, Engine.instance.blocklayermask) || Physics.Raycast(transform.position + new Vector3(0, 0.5f, 0f), -Vector3.up, out hit, Mathf.Infinity, Engine.instance.villagelayermask))
            {
                transform.parent = hit.collider.transform.parent;
            }
            else
            {
                transform.parent = null;
            }
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        if (loot)
        {
            SFX.instance.PlaySound2("coin" + Random.Range(1, 3), false, Vector3.zero, Random.Range(0.7f, 1.3f));
            // Cleared so that loot plays the coin sound only on its first collision.
            loot = false;
        }
    }
}

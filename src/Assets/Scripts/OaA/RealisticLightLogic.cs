/*
 * Makes a Light2D flicker by setting its radius every 0.1 seconds to a random value between half a
 * unit below its current radius and its starting radius, and keeps the light's rotation at zero.
 */
using System;
using System.Collections;
using UnityEngine;

public class RealisticLightLogic : MonoBehaviour
{
    public Light2D light;

    private void Start()
    {
        StartCoroutine(Realistic());
    }

    private IEnumerator Realistic()
    {
        float radius = light.LightRadius;
        for (; ; )
        {
            light.LightRadius = UnityEngine.Random.Range(light.LightRadius - 0.5f, radius);
            yield return new WaitForSeconds(0.1f);
        }
    }

    private void Update()
    {
        light.transform.eulerAngles = Vector3.zero;
    }
}

// Stand-ins for camera effects that only draw: Unity's standard image effects (Bloom, MotionBlur, Vignetting,
// DepthOfField34), Colorful's CC_PhotoFilter and CC_Grayscale, and the 2D lighting and water assets (Light2D, Water2D).
// Their settings are kept; nothing is drawn.
using UnityEngine;

public class Bloom : MonoBehaviour
{
	public float bloomIntensity = 0.5f;

	// Local additions of the game: switch the effect on and off.
	public void Enabling() { enabled = true; }
	public void Disabling() { enabled = false; }
}

public class MotionBlur : MonoBehaviour { }

public class Vignetting : MonoBehaviour { }

public class DepthOfField34 : MonoBehaviour
{
	public float focalPoint = 1f;
	public float focalSize;
}

public class CC_PhotoFilter : MonoBehaviour { }

public class CC_Grayscale : MonoBehaviour
{
	public float amount = 1f;
}

public class Light2D : MonoBehaviour
{
	public float LightRadius = 1f;
	public Color LightColor = Color.white;
}

public class Water2D : MonoBehaviour { }

using System.Collections;
using UnityEngine;

/// <summary>
/// Screen fades: a black sprite (child "Fader") over everything, faded in real time.
/// </summary>
public class TransitionManager : MonoBehaviour
{
	public static TransitionManager instance;

	public UISprite Fader;
	public float FadeTime = 0.5f;

	void Awake()
	{
		instance = this;
		if (Fader == null) Fader = UIBuild.Widget<UISprite>(transform, "Fader");
		Fader.color = new Color(0f, 0f, 0f, 0f);
	}

	/// <summary>Fades the screen to black and returns once it is black; then it fades back in by itself.</summary>
	public IEnumerator FadeOutAndWait()
	{
		yield return StartCoroutine(Fade(1f));
		StartCoroutine(Fade(0f));
	}

	IEnumerator Fade(float to)
	{
		float from = Fader.alpha;
		float start = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup - start < FadeTime)
		{
			Fader.alpha = Mathf.Lerp(from, to, (Time.realtimeSinceStartup - start) / FadeTime);
			yield return null;
		}
		Fader.alpha = to;
	}
}

// Stand-in for NGUI 2.x tweens: AnimationOrTween.Direction, UITweener and TweenPosition/Scale/Rotation/Alpha/Color.
// The value really moves over time in Update (unscaled time by default, as NGUI's UI keeps moving while the game is
// paused with Time.timeScale = 0) and the tween disables itself at the end (Once) or keeps going (Loop, PingPong).
using System;
using UnityEngine;

namespace AnimationOrTween
{
	public enum Direction { Reverse = -1, Toggle = 0, Forward = 1 }
}

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut, BounceIn, BounceOut }
	public enum Style { Once, Loop, PingPong }

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public bool ignoreTimeScale = true;
	public float delay;
	public float duration = 1f;
	public GameObject eventReceiver;
	public string callWhenFinished;

	float mFactor, mSign = 1f, mDelayLeft;
	bool mStarted;

	public float tweenFactor { get { return mFactor; } set { mFactor = Mathf.Clamp01(value); } }
	public AnimationOrTween.Direction direction { get { return mSign < 0f ? AnimationOrTween.Direction.Reverse : AnimationOrTween.Direction.Forward; } }

	protected virtual void Update()
	{
		float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (!mStarted) { mStarted = true; mDelayLeft = delay; }
		if (mDelayLeft > 0f) { mDelayLeft -= dt; if (mDelayLeft > 0f) return; dt = -mDelayLeft; }
		mFactor += mSign * (duration > 0f ? dt / duration : 1f);
		if (style == Style.Loop && (mFactor > 1f || mFactor < 0f)) mFactor -= Mathf.Floor(mFactor);
		else if (style == Style.PingPong && mFactor > 1f) { mFactor = 2f - mFactor; mSign = -mSign; }
		else if (style == Style.PingPong && mFactor < 0f) { mFactor = -mFactor; mSign = -mSign; }
		if (style == Style.Once && (mSign > 0f ? mFactor >= 1f : mFactor <= 0f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);
			enabled = false;
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished)) eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
		}
		else Sample(mFactor, false);
	}

	public void Sample(float factor, bool isFinished) { OnUpdate(Ease(Mathf.Clamp01(factor)), isFinished); }

	float Ease(float f)
	{
		switch (method)
		{
			case Method.EaseIn: return f * f;
			case Method.EaseOut: return 1f - (1f - f) * (1f - f);
			case Method.EaseInOut: return f * f * (3f - 2f * f);
			case Method.BounceIn: return 1f - Bounce(1f - f);
			case Method.BounceOut: return Bounce(f);
			default: return f;
		}
	}

	static float Bounce(float f)   // drops to 1, then bounces twice
	{
		if (f < 0.5f) return 4f * f * f;
		if (f < 0.8f) { f -= 0.65f; return 1f - 0.09f + 4f * f * f; }
		f -= 0.9f; return 1f - 0.01f + 1f * f * f;
	}

	/// <summary>Plays forward (towards 'to') or in reverse (towards 'from') from the current point.</summary>
	public void Play(bool forward) { mSign = forward ? 1f : -1f; enabled = true; }

	/// <summary>Goes back to the start of the current direction and applies that value.</summary>
	public void Reset() { mStarted = false; mFactor = mSign < 0f ? 1f : 0f; Sample(mFactor, false); }

	/// <summary>Reverses a tween that has moved, otherwise plays it forward.</summary>
	public void Toggle() { mSign = mFactor > 0f ? -mSign : 1f; enabled = true; }

	protected abstract void OnUpdate(float factor, bool isFinished);
}

public class TweenPosition : UITweener
{
	public Vector3 from, to;
	public Vector3 position { get { return transform.localPosition; } set { transform.localPosition = value; } }
	protected override void OnUpdate(float f, bool isFinished) { position = from * (1f - f) + to * f; }
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one, to = Vector3.one;
	protected override void OnUpdate(float f, bool isFinished) { transform.localScale = from * (1f - f) + to * f; }
}

// Euler angles are interpolated, so a tween from 0 to 360 spins once.
public class TweenRotation : UITweener
{
	public Vector3 from, to;
	protected override void OnUpdate(float f, bool isFinished) { transform.localRotation = Quaternion.Euler(from * (1f - f) + to * f); }
}

// Acts on the UIPanel of its object, else the first UIWidget of its hierarchy, else its renderer's material.
public class TweenAlpha : UITweener
{
	public float from = 1f, to = 1f;

	public float alpha
	{
		get
		{
			UIPanel p = GetComponent<UIPanel>(); if (p != null) return p.alpha;
			UIWidget w = GetComponentInChildren<UIWidget>(); if (w != null) return w.alpha;
			return renderer != null ? renderer.material.color.a : 0f;
		}
		set
		{
			UIPanel p = GetComponent<UIPanel>(); if (p != null) { p.alpha = value; return; }
			UIWidget w = GetComponentInChildren<UIWidget>(); if (w != null) { w.alpha = value; return; }
			if (renderer != null) { Color c = renderer.material.color; c.a = value; renderer.material.color = c; }
		}
	}

	protected override void OnUpdate(float f, bool isFinished) { alpha = Mathf.Lerp(from, to, f); }
}

// Acts on the first UIWidget of its hierarchy, else its renderer's material.
public class TweenColor : UITweener
{
	public Color from = Color.white, to = Color.white;

	public Color color
	{
		get { UIWidget w = GetComponentInChildren<UIWidget>(); return w != null ? w.color : renderer != null ? renderer.material.color : Color.black; }
		set { UIWidget w = GetComponentInChildren<UIWidget>(); if (w != null) w.color = value; else if (renderer != null) renderer.material.color = value; }
	}

	protected override void OnUpdate(float f, bool isFinished) { color = Color.Lerp(from, to, f); }
}

// Stand-in for NGUI 2.x widgets and panels (UIWidget, UILabel, UISprite, UIFilledSprite, UIPanel, UIScrollBar,
// UIDraggablePanel): values are kept, nothing is drawn. UILabel.TextChanged lets the host print label text as it changes.
using System;
using UnityEngine;

public abstract class UIWidget : MonoBehaviour
{
	[SerializeField] Color mColor = Color.white;
	[NonSerialized] public bool changed = true;   // set until the (absent) renderer would have rebuilt the geometry

	public Color color { get { return mColor; } set { if (mColor != value) { mColor = value; MarkAsChanged(); } } }
	public float alpha { get { return mColor.a; } set { Color c = mColor; c.a = value; color = c; } }
	public virtual void MarkAsChanged() { changed = true; }
}

public class UILabel : UIWidget
{
	/// <summary>Raised whenever a label's text changes (host hook: print the text the player would see).</summary>
	public static event Action<UILabel, string> TextChanged;

	[SerializeField] string mText = "";

	public string text
	{
		get { return mText; }
		set
		{
			value = value ?? "";
			if (mText == value) return;
			mText = value;
			MarkAsChanged();
			if (TextChanged != null) TextChanged(this, value);
		}
	}
}

public class UISprite : UIWidget
{
	public string spriteName;
}

public class UIFilledSprite : UISprite
{
	[SerializeField] float mFillAmount = 1f;
	public float fillAmount { get { return mFillAmount; } set { float v = Mathf.Clamp01(value); if (v != mFillAmount) { mFillAmount = v; MarkAsChanged(); } } }
}

public class UIPanel : MonoBehaviour
{
	public float alpha = 1f;
	public Vector4 clipRange;   // x, y centre; z, w size

	/// <summary>Rebuilds the panel's widgets now.</summary>
	public void Refresh() { foreach (UIWidget w in GetComponentsInChildren<UIWidget>(true)) w.MarkAsChanged(); }

	/// <summary>Local addition to NGUI: callers move or fill a panel, then ask for it to be redrawn at once.</summary>
	public void DrawUpdate() { Refresh(); }
}

public class UIScrollBar : MonoBehaviour
{
	[SerializeField] float mAlpha = 1f;
	public float alpha { get { return mAlpha; } set { mAlpha = value; foreach (UIWidget w in GetComponentsInChildren<UIWidget>(true)) w.alpha = value; } }
}

// Scrolling happens only on screen: there is nothing to move back or measure.
public class UIDraggablePanel : MonoBehaviour
{
	public void ResetPosition() { }
	public void UpdateScrollbars(bool recalculateBounds) { }
}

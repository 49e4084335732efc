/*
 * Flashes a UILabel with its colour and scale tweens whenever its text changes; with a nonzero
 * below threshold, it flashes only when the number in the text, stripped of "%", is under it, so
 * below 30 and "25%" plays.
 */
using UnityEngine;

public class IfAboveTween : MonoBehaviour {

	public int below;
	private UILabel label;
	public TweenColor color;
	public TweenScale scale;
	private string orig_text;
	// Use this for initialization
	void Start () {
		label = GetComponent<UILabel>();
		orig_text = label.text;
	}
	
	// Update is called once per frame
	void Update () {
		if(orig_text!=label.text) {
			if(below==0) {
				Tween();
			} else {
				if(int.Parse(label.text.Replace("%", string.Empty)) < below)
					Tween();
			}
			orig_text = label.text;
		}
	}

	void Tween() {
		color.Reset();
		color.Play(true);
		scale.Reset();
		scale.Play(true);
	}

}

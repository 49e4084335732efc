using UnityEngine;

/// <summary>
/// A button that sends functionName to target with either its Transform or MessageString (PauseMenu's "UnlearnButton").
/// </summary>
public class MyButtonMessage : MonoBehaviour
{
	public enum SendParameters { Transform, String }

	public GameObject target;
	public string functionName;
	public string MessageString = string.Empty;
	public SendParameters SendParameter = SendParameters.Transform;

	void OnClick()
	{
		if (!enabled || string.IsNullOrEmpty(functionName)) return;
		GameObject to = target != null ? target : gameObject;
		if (SendParameter == SendParameters.String)
			to.SendMessage(functionName, MessageString, SendMessageOptions.DontRequireReceiver);
		else
			to.SendMessage(functionName, transform, SendMessageOptions.DontRequireReceiver);
	}
}

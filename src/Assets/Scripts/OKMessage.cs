using UnityEngine;

/// <summary>
/// The OK part of the NotificationSystem box: OK closes the box and runs the delegate if there is one.
/// </summary>
public class OKMessage : MonoBehaviour
{
	public delegate void OKButtonDelegate();

	internal OKButtonDelegate OnOKPressed;

	void OnOK()
	{
		OKButtonDelegate ok = OnOKPressed;
		OnOKPressed = null;
		NotificationSystem.instance.Close();
		if (ok != null) ok();
	}
}

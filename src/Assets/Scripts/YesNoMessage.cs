using UnityEngine;

/// <summary>
/// The yes/no part of the NotificationSystem box: Yes closes the box and runs the delegate, No only closes it.
/// </summary>
public class YesNoMessage : MonoBehaviour
{
	public delegate void YesButtonDelegate();

	internal YesButtonDelegate OnYesPressed;

	void OnYes()
	{
		YesButtonDelegate yes = OnYesPressed;
		OnYesPressed = null;
		NotificationSystem.instance.Close();
		if (yes != null) yes();
	}

	void OnNo()
	{
		OnYesPressed = null;
		NotificationSystem.instance.Close();
	}
}

using UnityEngine;

/// <summary>
/// The modal message box. Built in code under this object:
///   Box (active while a message shows) / Title, Text (UILabels),
///   Box / YesNoMessage / Yes, No (buttons) and Box / OKMessage / OK (button).
/// A click on a button (SendMessage("OnClick") on YesButton, NoButton or OKButton) answers the message.
/// </summary>
public class NotificationSystem : MonoBehaviour
{
	public static NotificationSystem instance;

	public GameObject Box;
	public UILabel Title;
	public UILabel Text;
	public YesNoMessage YesNo;
	public OKMessage OK;
	public GameObject YesButton;
	public GameObject NoButton;
	public GameObject OKButton;

	public bool IsShowingMessage
	{
		get { return Box != null && Box.activeSelf; }
	}

	void Awake()
	{
		instance = this;
		Build();
	}

	void Build()
	{
		if (Box != null) return;
		Box = UIBuild.Child(transform, "Box");
		Title = UIBuild.Widget<UILabel>(Box.transform, "Title");
		Text = UIBuild.Widget<UILabel>(Box.transform, "Text");
		YesNo = UIBuild.Widget<YesNoMessage>(Box.transform, "YesNoMessage");
		YesButton = UIBuild.Button(YesNo.transform, "Yes", YesNo.gameObject, "OnYes").gameObject;
		NoButton = UIBuild.Button(YesNo.transform, "No", YesNo.gameObject, "OnNo").gameObject;
		OK = UIBuild.Widget<OKMessage>(Box.transform, "OKMessage");
		OKButton = UIBuild.Button(OK.transform, "OK", OK.gameObject, "OnOK").gameObject;
		Box.SetActive(false);
	}

	public void ShowYesNoMessage(string title, string text, YesNoMessage.YesButtonDelegate yes)
	{
		ShowYesNoMessage(title, text, Language.GetTranslation("Yes"), Language.GetTranslation("No"), yes);
	}

	public void ShowYesNoMessage(string title, string text, string yesText, string noText, YesNoMessage.YesButtonDelegate yes)
	{
		Open(title, text);
		OK.gameObject.SetActive(false);
		YesNo.gameObject.SetActive(true);
		YesButton.GetComponent<UILabel>().text = yesText;
		NoButton.GetComponent<UILabel>().text = noText;
		YesNo.OnYesPressed = yes;
	}

	public void ShowOKMessage(string title, string text, OKMessage.OKButtonDelegate ok, string buttonText)
	{
		Open(title, text);
		YesNo.gameObject.SetActive(false);
		OK.gameObject.SetActive(true);
		OKButton.GetComponent<UILabel>().text = buttonText;
		OK.OnOKPressed = ok;
	}

	void Open(string title, string text)
	{
		Build();
		Debug.Log("Message: " + title + ": " + text);
		Title.text = title;
		Text.text = text;
		Box.SetActive(true);
	}

	/// <summary>Hides the box (called by its buttons before they run their delegate).</summary>
	public void Close()
	{
		Box.SetActive(false);
	}
}

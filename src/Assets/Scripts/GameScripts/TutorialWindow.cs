using UnityEngine;

/// <summary>
/// The tutorial window (Engine.Tutorial, toggled with F1): topic buttons open its child "ContentPage".
/// </summary>
public class TutorialWindow : MonoBehaviour
{
	public GameObject ContentPage;

	void Awake()
	{
		if (ContentPage == null) ContentPage = UIBuild.Child(transform, "ContentPage");
		ContentPage.SetActive(false);
	}

	/// <summary>Opens the page of a topic button (the button's name is the topic).</summary>
	public void OpenContentPage(Transform caller)
	{
		UIBuild.Widget<UILabel>(ContentPage.transform, "Title").text = Language.GetTranslation(caller.name);
		ContentPage.SetActive(true);
	}

	public void CloseContentPage()
	{
		ContentPage.SetActive(false);
	}
}

using UnityEngine;

/// <summary>
/// The end credits: ShowCredits shows the child label "Credits" for Duration seconds (real time), or until clicked.
/// </summary>
public class EndCredits : MonoBehaviour
{
	public enum States { Hide, Show }

	public static EndCredits instance;

	public States State = States.Hide;
	public UILabel Credits;
	public float Duration = 30f;

	private float shownAt;

	void Awake()
	{
		instance = this;
		if (Credits == null) Credits = UIBuild.Widget<UILabel>(transform, "Credits");
		Credits.gameObject.SetActive(false);
	}

	public void ShowCredits()
	{
		Debug.Log("Show end credits");
		State = States.Show;
		shownAt = Time.realtimeSinceStartup;
		Credits.text = "THE END\n" + Language.GetTranslation("Thanks for playing!");
		Credits.gameObject.SetActive(true);
	}

	void Update()
	{
		if (State == States.Show && Time.realtimeSinceStartup - shownAt >= Duration) Hide();
	}

	void OnClick()
	{
		Hide();
	}

	void Hide()
	{
		State = States.Hide;
		Credits.gameObject.SetActive(false);
	}
}

using UnityEngine;

/// <summary>
/// A slot of the crew roster (the prefab Engine.RandomPrefabs[4], filled by PauseMenu): shows one pirate, or nothing.
/// Creates what PauseMenu looks for if it is missing: a collider and a UIButtonMessage ("OpenPirateCard") on the slot,
/// skill icons "0".."3", "STAR" and "morale" (AnimateTiledTexture), "SPRITE" (renderer), labels "NAME", "LEVEL", "HP".
/// </summary>
public class CrewSlot : MonoBehaviour
{
	public Pirate pirate;

	void Awake()
	{
		Build();
	}

	void Build()
	{
		if (GetComponent<Collider>() == null) gameObject.AddComponent<BoxCollider>();
		if (GetComponent<UIButtonMessage>() == null) gameObject.AddComponent<UIButtonMessage>().functionName = "OpenPirateCard";
		foreach (string icon in new string[] { "0", "1", "2", "3", "STAR", "morale" })
		{
			AnimateTiledTexture t = UIBuild.Widget<AnimateTiledTexture>(transform, icon);
			if (t.GetComponent<Renderer>() == null) t.gameObject.AddComponent<MeshRenderer>();
		}
		GameObject sprite = UIBuild.Child(transform, "SPRITE");
		if (sprite.GetComponent<Renderer>() == null) sprite.AddComponent<MeshRenderer>();
		UIBuild.Widget<UILabel>(transform, "NAME");
		UIBuild.Widget<UILabel>(transform, "LEVEL");
		UIBuild.Widget<UILabel>(transform, "HP");
	}

	/// <summary>Shows the pirate's name, level and life in the slot; null empties it.</summary>
	public void Initialize(Pirate p)
	{
		Build();
		pirate = p;
		foreach (string icon in new string[] { "0", "1", "2", "3", "STAR" })
			transform.FindChild(icon).renderer.enabled = false;
		transform.FindChild("SPRITE").renderer.enabled = p != null;
		transform.FindChild("NAME").GetComponent<UILabel>().text = p == null ? string.Empty : p.name.ToUpper();
		transform.FindChild("LEVEL").GetComponent<UILabel>().text = p == null ? string.Empty : p.STATS.AGE.ToString();
		transform.FindChild("HP").GetComponent<UILabel>().text = p == null ? string.Empty : (int)(p.STATS.LIFE / p.STATS.LIFE_MAX * 100) + "%";
	}
}

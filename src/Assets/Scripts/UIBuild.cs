using UnityEngine;

/// <summary>
/// Finds or creates the child widgets of the game's own UI classes (NotificationSystem, CharSheet, CrewSlot, ...),
/// so a scene only has to add the component.
/// </summary>
public static class UIBuild
{
	public static GameObject Child(Transform parent, string name)
	{
		Transform t = parent.FindChild(name);
		if (t != null) return t.gameObject;
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		return go;
	}

	public static T Widget<T>(Transform parent, string name) where T : Component
	{
		GameObject go = Child(parent, name);
		T c = go.GetComponent<T>();
		return c != null ? c : go.AddComponent<T>();
	}

	/// <summary>A button with its caption on the same object: a click sends functionName to target.</summary>
	public static UIButtonMessage Button(Transform parent, string name, GameObject target, string functionName)
	{
		UIButtonMessage b = Widget<UIButtonMessage>(parent, name);
		b.target = target;
		b.functionName = functionName;
		if (b.GetComponent<UILabel>() == null) b.gameObject.AddComponent<UILabel>();
		if (b.GetComponent<Collider>() == null) b.gameObject.AddComponent<BoxCollider>();
		return b;
	}
}

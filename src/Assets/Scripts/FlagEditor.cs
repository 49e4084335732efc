using UnityEngine;

/// <summary>
/// The ship-flag panel of the ship builder: shows or hides its child "Panel" and paints the flag symbol
/// (Engine.PirateFlagSymbolTexture, whose pixels STATE saves as PirateFlag).
/// </summary>
public class FlagEditor : MonoBehaviour
{
	public enum FlagEditorState { HIDING, SHOWING }

	public static FlagEditor instance;

	public FlagEditorState State = FlagEditorState.HIDING;
	public GameObject Panel;
	public Color BrushColor = Color.black;

	void Awake()
	{
		instance = this;
		if (Panel == null) Panel = UIBuild.Child(transform, "Panel");
		Panel.SetActive(false);
	}

	public void Show()
	{
		State = FlagEditorState.SHOWING;
		Panel.SetActive(true);
	}

	public void Hide()
	{
		State = FlagEditorState.HIDING;
		Panel.SetActive(false);
	}

	/// <summary>Paints one pixel of the flag symbol with BrushColor.</summary>
	public void Paint(int x, int y)
	{
		Texture2D flag = Engine.instance.PirateFlagSymbolTexture;
		flag.SetPixel(x, y, BrushColor);
		flag.Apply();
	}
}

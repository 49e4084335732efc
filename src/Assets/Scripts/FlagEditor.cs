using UnityEngine;

/// <summary>
/// The ship-flag panel of the ship builder: shows or hides its child "Panel" and paints the flag symbol
/// (Engine.PirateFlagSymbolTexture, whose pixels STATE saves as PirateFlag): Panel/Colors holds a button for each
/// brush colour, Panel/Cells a button "X_Y" for each pixel of the symbol.
/// </summary>
public class FlagEditor : MonoBehaviour
{
	public enum FlagEditorState { HIDING, SHOWING }

	public static FlagEditor instance;

	public FlagEditorState State = FlagEditorState.HIDING;
	public GameObject Panel;
	public Color BrushColor = Color.black;

	private static readonly string[] COLOR_NAMES = { "Black", "White", "Red", "Yellow", "Erase" };
	private static readonly Color[] COLORS = { Color.black, Color.white, Color.red, new Color(1f, 1f, 0f), Color.clear };

	void Awake()
	{
		instance = this;
		if (Panel == null) Panel = UIBuild.Child(transform, "Panel");
		Transform colors = UIBuild.Child(Panel.transform, "Colors").transform;
		foreach (string colorName in COLOR_NAMES) UIBuild.Button(colors, colorName, gameObject, "PickColor");
		Panel.SetActive(false);
	}

	public void Show()
	{
		State = FlagEditorState.SHOWING;
		Panel.SetActive(true);
		//the cells follow the flag symbol's size (the symbol is the Engine's, so they are made at the first show)
		Texture2D flag = Engine.instance.PirateFlagSymbolTexture;
		Transform cells = UIBuild.Child(Panel.transform, "Cells").transform;
		if (cells.childCount == 0)
			for (int y = 0; y < flag.height; y++)
				for (int x = 0; x < flag.width; x++) UIBuild.Button(cells, x + "_" + y, gameObject, "PaintCell");
	}

	public void Hide()
	{
		State = FlagEditorState.HIDING;
		Panel.SetActive(false);
	}

	public void PickColor(Transform caller)
	{
		BrushColor = COLORS[System.Array.IndexOf(COLOR_NAMES, caller.name)];
	}

	public void PaintCell(Transform caller)
	{
		string[] xy = caller.name.Split('_');
		Paint(int.Parse(xy[0]), int.Parse(xy[1]));
	}

	/// <summary>Paints one pixel of the flag symbol with BrushColor.</summary>
	public void Paint(int x, int y)
	{
		Texture2D flag = Engine.instance.PirateFlagSymbolTexture;
		flag.SetPixel(x, y, BrushColor);
		flag.Apply();
	}
}

// Stand-ins for small helpers: UniPasteBoard (clipboard), OpenInFileBrowser (opens a folder in the OS browser),
// and the community script LayerMaskHelper.
using UnityEngine;

public static class UniPasteBoard
{
	static string board = "";   // the host has no system clipboard: the text is kept here
	public static void SetClipBoardString(string text) { board = text ?? ""; }
	public static string GetClipBoardString() { return board; }
}

public static class OpenInFileBrowser
{
	public static void Open(string path) { Debug.Log("OpenInFileBrowser: " + path); }
}

public static class LayerMaskHelper
{
	/// <summary>A mask holding only the given layers.</summary>
	public static int OnlyIncluding(params int[] layers)
	{
		int mask = 0;
		foreach (int l in layers) mask |= 1 << l;
		return mask;
	}
}

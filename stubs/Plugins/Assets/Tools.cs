// Stand-ins for small helpers: UniPasteBoard (clipboard), OpenInFileBrowser (opens a folder in the OS browser),
// the community script LayerMaskHelper, and namespace QPathways.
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

// QPathways: a namespace that nine of the game's files import (`using QPathways;`) but take nothing from; its plugin
// is not here. This type only gives the namespace a member so that the imports compile.
namespace QPathways
{
	public static class QPathwaysInfo { public const string Note = "stand-in namespace; the game uses none of its members"; }
}

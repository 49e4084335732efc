/*
 * Fills a label with patch notes read from a text asset, using the beta file when Engine.Beta is
 * set, and hides or shows itself by shifting its position by a large fixed offset. Formatting runs
 * once in Start. FindHeaders pulls out each [b]...[/b] heading, FindPoints collects the [*] items
 * of the first [list] block after that heading, and FormatPatchNotesText joins them into yellow
 * headings followed by "* " lines. The static instance lets other code reach the window, and the
 * hidden flag keeps Hide from stacking the offset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PatchNotesWindow : MonoBehaviour
{
	public TextAsset PatchNotesFile;

	public TextAsset BetaPatchNotesFile;

	public UILabel PatchNotesTextLabel;

	private Vector3 OriginalPos;

	public GameObject CopyToClipboardButton;

	public static PatchNotesWindow instance;

	private bool hidden;

	private void Start()
	{
		PatchNotesWindow.instance = this;
		this.OriginalPos = base.transform.position;
		if (Engine.Beta)
		{
			if (this.BetaPatchNotesFile != null && this.PatchNotesTextLabel != null)
			{
				this.PatchNotesTextLabel.text = this.FormatPatchNotesText(this.BetaPatchNotesFile.text);
			}
		}
		else
		{
			// Outside beta the copy button is destroyed, so clipboard copying is offered only
			// alongside the beta notes.
			if (CopyToClipboardButton != null)
			{
				UnityEngine.Object.Destroy(CopyToClipboardButton);
			}
			if (this.PatchNotesFile != null && this.PatchNotesTextLabel != null)
			{
				this.PatchNotesTextLabel.text = this.FormatPatchNotesText(this.PatchNotesFile.text);
			}
		}
	}

	public void Hide()
	{
		if (!this.hidden)
		{
			// The hidden guard stops a repeated Hide from adding the offset a second time.
			base.transform.position += new Vector3(-10000f, 10000f, 0f);
			this.hidden = true;
		}
	}

	public void OnMessageReceived(string message)
	{
		if (message == "HideWindow")
		{
			base.transform.position += new Vector3(-10000f, 10000f, 0f);
			this.hidden = true;
		}
		else if (message == "ShowWindow")
		{
			// Subtracts the same offset, undoing one hide; these two messages set the hidden flag
			// but do not check it first.
			base.transform.position -= new Vector3(-10000f, 10000f, 0f);
			this.hidden = false;
		}
	}

	/// <summary>
	/// Example: "[b]Fixes[/b]\n[list]\n[*]Crash\n[/list]" gives the line "[FFFF00]Fixes[-]" and
	/// then "* Crash". The [RRGGBB]...[-] pair is the label's color markup.
	/// </summary>
	private string FormatPatchNotesText(string original)
	{
		string text = string.Empty;
		List<string> list = this.FindHeaders(original);
		foreach (string current in list)
		{
			text += string.Format("[FFFF00]{0}[-]", current);
			text += Environment.NewLine;
			List<string> list2 = this.FindPoints(current, original);
			foreach (string current2 in list2)
			{
				text = text + "* " + current2 + Environment.NewLine;
			}
		}
		return text;
	}

	private List<string> FindHeaders(string input)
	{
		string text = input;
		List<string> list = new List<string>();
		int num = text.IndexOf("[b]");
		int num2 = text.IndexOf("[/b]");
		while (num != -1 && num2 != -1)
		{
			// The extra 4 is the length of "[/b]", so the piece spans both tags; for example,
			// "[b]Fixes[/b]" with "[b]" at 0 and "[/b]" at 8 gives length 12. Replace removes
			// every identical copy, so a repeated heading is listed once, and the next IndexOf
			// finds the following pair.
			string text2 = text.Substring(num, num2 - num + 4);
			text = text.Replace(text2, string.Empty);
			text2 = text2.Remove(0, 3);
			text2 = text2.Remove(text2.Length - 4, 4);
			list.Add(text2);
			num = text.IndexOf("[b]");
			num2 = text.IndexOf("[/b]");
		}
		return list;
	}

	private List<string> FindPoints(string header, string input)
	{
		List<string> list = new List<string>();
		// Searches the tagged original from the first occurrence of the heading text. If no [list]
		// or [/list] follows it, IndexOf returns -1 and Substring throws.
		int num = input.IndexOf(header);
		int num2 = input.IndexOf("[list]", num);
		int num3 = input.IndexOf("[/list]", num);
		string text = input.Substring(num2, num3 - num2);
		text = text.Replace("[list]", string.Empty);
		text = text.Replace("[/list]", string.Empty);
		int num4 = text.IndexOf("[*]");
		while (num4 != -1)
		{
			// An item runs to the next newline or to the end of the block. Removing it, and any
			// identical item, from text lets the next IndexOf find the following [*]. For example,
			// "\n[*]Crash\r\n" yields "Crash".
			int num5 = text.IndexOf('\n', num4);
			if (num5 == -1)
			{
				num5 = text.Length;
			}
			string text2 = text.Substring(num4, num5 - num4);
			text = text.Replace(text2, string.Empty);
			text2 = text2.Replace("[*]", string.Empty).TrimEnd('\r');
			list.Add(text2);
			num4 = text.IndexOf("[*]");
		}
		return list;
	}

	public void OnCopyToClipboardButtonPressed()
	{
		// Copies the raw file text with its [b] and [list] tags, not the formatted label text.
		string str = this.PatchNotesFile.text;

		if (Engine.Beta)
		{
			str = this.BetaPatchNotesFile.text;
		}
		UniPasteBoard.SetClipBoardString(@str);
	}

	private void Update()
	{
	}
}

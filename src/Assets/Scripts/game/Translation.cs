/*
 * Holds a translated string and a string-to-string dictionary.
 */
using System.Collections.Generic;

public class Translation
{
	public string trans = string.Empty;
	public Dictionary<string, string> letter = new Dictionary<string, string>();
}

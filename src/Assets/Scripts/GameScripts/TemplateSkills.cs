//A skill pirates can learn (Engine.SKILLS); limit: a skill book teaches it at once to the top level.
[System.Serializable]
public class TemplateSkills
{
	public string Name = string.Empty;
	public string Info = string.Empty;
	public string tech = string.Empty;
	public bool limit;
}

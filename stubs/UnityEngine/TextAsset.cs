// Stand-in for UnityEngine.TextAsset: the text of a data file (Resources.Load creates them).
namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly string content;
		public TextAsset() : this("", "") { }
		public TextAsset(string name, string text) { this.name = name; content = text ?? ""; }
		public string text => content;
		public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(content);
		public override string ToString() => content;
	}
}

/*
 * Fills a save-slot button's two labels from the save whose file name matches this GameObject's
 * name, once the menu is showing. Depending on Engine.instance.UseXmlSaves, Update reads either
 * XML saves from a subfolder of the user's application-data folder or plain-text .save files from
 * the working directory. Both readers show the name, world, played time and file date of a
 * readable save, or a free-slot or error text otherwise. They also switch the collider off for
 * unusable slots under the loadgame_slots parent.
 */
using UnityEngine;
using System.IO;
using System.Xml;

public class SlotDataDisplay : MonoBehaviour
{
	public UILabel LABEL;

	public UILabel LABEL2;

	/// <summary>
	/// Time before which Update skips its work.
	/// </summary>
	private float delay;

	private void Start ()
	{
	}

	private void Update ()
	{
		if (!Simulation.instance.menu) {
			return;
		}
		if (Time.time < this.delay) {
			return;
		}
		// Pushing the next run about 1e10 seconds ahead means the slot is read only once, on the
		// first frame the menu is up.
		this.delay = Time.time + 1E+10f;
		if (Engine.instance.UseXmlSaves) {
			this.UpdateXmlSaveInfo ();
		} else {
			this.UpdateFromFile ();
		}
	}

	/// <summary>
	/// Returns the Version attribute of the root's Meta element, or a fixed placeholder text when
	/// it is missing.
	/// </summary>
	private string GetVersionString (XmlDocument doc)
	{
		XmlElement documentElement = doc.DocumentElement;
		XmlElement xmlElement = documentElement ["Meta"];
		if (xmlElement != null && xmlElement.HasAttribute ("Version")) {
			string attribute = xmlElement.GetAttribute ("Version");
			return attribute;
		}
		return "NO VERSION STRING FOUND";
	}

	private void UpdateXmlSaveInfo ()
	{
		string folderPath = System.Environment.GetFolderPath (System.Environment.SpecialFolder.ApplicationData);
		folderPath = Path.Combine (folderPath, "PixelPiracy");
		DirectoryInfo directoryInfo = new DirectoryInfo (folderPath);
		if (!directoryInfo.Exists) {
			Directory.CreateDirectory (folderPath);
			Debug.Log (folderPath);
		}
		bool flag = false;
		FileInfo[] files = directoryInfo.GetFiles ("*.xml");
		for (int i = 0; i < files.Length; i++) {
			FileInfo fileInfo = files [i];
			string text = fileInfo.Name;
			// Stripping the four characters of ".xml" gives the slot name to compare with this
			// GameObject's name.
			text = text.Substring (0, text.Length - 4);
			if (text == base.name) {
				flag = true;
				try {
					XmlDocument xmlDocument = new XmlDocument ();
					// A null XmlResolver stops the parser from fetching external entities or DTDs
					// while it loads.
					xmlDocument.XmlResolver = null;
					xmlDocument.Load (fileInfo.FullName);
					XmlElement documentElement = xmlDocument.DocumentElement;
					XmlElement xmlElement = documentElement ["PlayerData"];
					// The last child of WorldDescriptions picks the mode suffix; any value other
					// than easy, normal or hard is shown as Legacy Mode.
					string innerText = xmlElement ["WorldDescriptions"].LastChild.InnerText;
					string str = string.Empty;
					if (innerText == "easy") {
						str = " + ([77ff77]Sailor Mode[-])";
					} else if (innerText == "normal") {
						str = " + ([7777ff]Captain Mode[-])";
					} else if (innerText == "hard") {
						str = " + ([ffff77]Legendary Mode[-])";
					} else {
						str = " + ([888888]Legacy Mode[-])";
					}
					string attribute = xmlElement.GetAttribute ("WorldTime");
					// The array is indexed at [2] below, which throws when WorldTime has fewer
					// than three underscore-separated parts; that lands in the catch like any
					// other read failure.
					string[] array = attribute.Split (new char[]{ '_' }, System.StringSplitOptions.RemoveEmptyEntries);
					string attribute2 = xmlElement.GetAttribute ("PlayedTime");
					int num = int.Parse (attribute2);
					// PlayedTime is in seconds, and only Hours, Minutes and Seconds are shown, so
					// whole days drop out: 90000 seconds shows as 01:00:00.
					System.TimeSpan timeSpan = new System.TimeSpan (0, 0, num);
					int hours = timeSpan.Hours;
					int minutes = timeSpan.Minutes;
					int seconds = timeSpan.Seconds;
					string text2 = string.Format ("{0:00}:{1:00}:{2:00}", hours, minutes, seconds);
					string versionString = this.GetVersionString (xmlDocument);
					string attribute3 = xmlElement.GetAttribute ("WorldName");
					string str2 = xmlElement.GetAttribute ("CaptainName") + string.Empty + str;
					string str3 = string.Format (Language.GetTranslation ("World of {0}"), attribute3);
					string str4 = string.Empty;
					// The first line is the captain name with its mode suffix, then "World of"
					// with the world name, then the empty str4.
					this.LABEL.text = string.Format ("[FFFF88]{2}[-]{0}{1}{0}{3}", new object[] {
						System.Environment.NewLine,
						str3,
						str2,
						str4,
						array [2]
					});
					// Shows the file date, then the save's version only when it differs from
					// Engine.Version, then the played time on the next line.
					string text3 = string.Format ("{0} [FFFF88]{1}[-]{3}[ff7777]{2}[-]", new object[] {
						fileInfo.LastWriteTime.ToLocalTime (),
						(versionString == Engine.Version) ? string.Empty : versionString,
						text2,
						System.Environment.NewLine
					});
					this.LABEL2.text = text3;
					this.LABEL.transform.localPosition = new Vector3 (this.LABEL.transform.localPosition.x, 24f, this.LABEL.transform.localPosition.z);
					// A readable save turns the collider on.
					base.collider.enabled = true;
				} catch {
					this.LABEL.text = Language.GetTranslation ("Save file read error");
					this.LABEL.transform.localPosition = new Vector3 (this.LABEL.transform.localPosition.x, 0f, this.LABEL.transform.localPosition.z);
					// Only slots in the load list lose their collider on a read error.
					if (base.transform.parent.name == "loadgame_slots") {
						base.collider.enabled = false;
					}
				}
			}
		}
		// When no XML file matched, load-list slots check for an older .save file and offer
		// migration; otherwise they show as free and turn their collider off. Slots under other
		// parents show as free but keep their collider.
		if (!flag) {
			if (base.transform.parent.name == "loadgame_slots") {
				string xmlSaveFilename = string.Format ("{0}.save", base.name);
				if (XmlSaveManager.HasLegacySave (xmlSaveFilename)) {
					string translation = Language.GetTranslation ("Legacy save format - load to migrate");
					string translation2 = Language.GetTranslation ("Note: island data cannot be migrated");
					this.LABEL.text = string.Format ("{2}{1}[FF0000]{3}[-]", new object[] {
						base.name,
						System.Environment.NewLine,
						translation,
						translation2
					});
					this.LABEL.transform.localPosition = new Vector3 (this.LABEL.transform.localPosition.x, 0f, this.LABEL.transform.localPosition.z);
					this.LABEL2.text = string.Empty;
				} else {
					this.LABEL2.text = string.Format (Language.GetTranslation ("SLOT {0}"), base.name);
					string translation3 = Language.GetTranslation ("Free Data Slot");
					this.LABEL.text = string.Format ("{0} [CDC1C5]{1}[-]", translation3, base.name);
					this.LABEL.transform.localPosition = new Vector3 (this.LABEL.transform.localPosition.x, 0f, this.LABEL.transform.localPosition.z);
					base.collider.enabled = false;
				}
			} else {
				this.LABEL2.text = string.Format (Language.GetTranslation ("SLOT {0}"), base.name);
				string translation4 = Language.GetTranslation ("Free Data Slot");
				this.LABEL.text = string.Format ("{0} [CDC1C5]{1}[-]", translation4, base.name);
				this.LABEL.transform.localPosition = new Vector3 (this.LABEL.transform.localPosition.x, 0f, this.LABEL.transform.localPosition.z);
			}
		}
	}

	/// <summary>
	/// Reads "&lt;name&gt;.save" from the working directory. The text must split on "[chunk]" into
	/// at least two non-empty parts. The first four lines of the first part hold the name, the
	/// world, an underscore-separated field with the day at index 2, and the played seconds.
	/// </summary>
	private void UpdateFromFile ()
	{
		if (File.Exists (string.Empty + base.name + ".save") && File.ReadAllText (string.Empty + base.name + ".save").Length > 0) {
			FileInfo fileInfo = new FileInfo (string.Empty + base.name + ".save");
			string[] array = File.ReadAllText (string.Empty + base.name + ".save").Split (new string[] {
				"[chunk]"
			}, System.StringSplitOptions.RemoveEmptyEntries);
			if (array.Length > 1) {
				string[] array2 = array [0].Split (new char[] {
					'\n'
				});
				string[] array3 = array2 [2].Split (new char[] {
					'_'
				}, System.StringSplitOptions.RemoveEmptyEntries);
				int num = int.Parse (array2 [3]);
				System.TimeSpan timeSpan = new System.TimeSpan (0, 0, num);
				int hours = timeSpan.Hours;
				int minutes = timeSpan.Minutes;
				int seconds = timeSpan.Seconds;
				string text = string.Format ("{0:00}:{1:00}:{2:00}", hours, minutes, seconds);
				// The second chunk is compared against several mode names, but every branch builds
				// the same text.
				if (array [1] == "online") {
					this.LABEL.text = string.Concat (new object[] {
						"[FFFF88]",
						array2 [0].Replace ("\n", string.Empty),
						"[-]\nWorld of ",
						array2 [1].Replace ("\n", string.Empty),
						"\nDay [ff7777]",
						int.Parse (array3 [2])
					});
				} else {
					if (array [1] == "arena") {
						this.LABEL.text = string.Concat (new object[] {
							"[FFFF88]",
							array2 [0].Replace ("\n", string.Empty),
							"[-]\nWorld of ",
							array2 [1].Replace ("\n", string.Empty),
							"\nDay [ff7777]",
							int.Parse (array3 [2])
						});
					} else {
						if (array [1] == "casual") {
							this.LABEL.text = string.Concat (new object[] {
								"[FFFF88]",
								array2 [0].Replace ("\n", string.Empty),
								"[-]\nWorld of ",
								array2 [1].Replace ("\n", string.Empty),
								"\nDay [ff7777]",
								int.Parse (array3 [2])
							});
						} else {
							this.LABEL.text = string.Concat (new object[] {
								"[FFFF88]",
								array2 [0].Replace ("\n", string.Empty),
								"[-]\nWorld of ",
								array2 [1].Replace ("\n", string.Empty),
								"\nDay [ff7777]",
								int.Parse (array3 [2])
							});
						}
					}
				}
				// Shows the file date and the played time, formatted as in the XML reader.
				this.LABEL2.text = fileInfo.LastWriteTime.ToLocalTime () + "\n[ff7777]" + text;
				this.LABEL.transform.localPosition = new Vector3 (this.LABEL.transform.localPosition.x, 24f, this.LABEL.transform.localPosition.z);
				base.collider.enabled = true;
			} else {
				this.LABEL2.text = string.Format (Language.GetTranslation ("SLOT {0}"), base.name);
				string translation = Language.GetTranslation ("Free Data Slot");
				this.LABEL.text = string.Format ("{0} [CDC1C5]{1}[-]", translation, base.name);
				this.LABEL.transform.localPosition = new Vector3 (this.LABEL.transform.localPosition.x, 0f, this.LABEL.transform.localPosition.z);
				// An empty file or one with a single chunk shows as free, and only a slot in the
				// load list loses its collider.
				if (base.transform.parent.name == "loadgame_slots") {
					base.collider.enabled = false;
				}
			}
		} else {
			this.LABEL2.text = string.Format (Language.GetTranslation ("SLOT {0}"), base.name);
			string translation2 = Language.GetTranslation ("Free Data Slot");
			this.LABEL.text = string.Format ("{0} [CDC1C5]{1}[-]", translation2, base.name);
			this.LABEL.transform.localPosition = new Vector3 (this.LABEL.transform.localPosition.x, 0f, this.LABEL.transform.localPosition.z);
			if (base.transform.parent.name == "loadgame_slots") {
				base.collider.enabled = false;
			}
		}
	}
}

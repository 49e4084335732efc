/*
 * Stores and finds XML save files for numbered slots in a per-user application data folder, and
 * checks for a named file in the executable's folder. Start publishes the component as the static
 * instance. GetSaveFolder resolves the save folder and creates it if missing; LoadGame, SaveGame
 * and HasNewSave all go through it. On save, STATE builds the document; on load, the parsed
 * document is handed to a STATE coroutine.
 */
using UnityEngine;
using System;
using System.IO;
using System.Xml;

public class XmlSaveManager : MonoBehaviour
{
    public static XmlSaveManager instance;

	// Use this for initialization
	void Start ()
    {
        // Instance stays null until Start runs, so earlier callers cannot reach it.
        instance = this;
	}
	
	// Update is called once per frame
	void Update ()
    {
	    
	}

    private DirectoryInfo GetSaveFolder()
    {
        string appData = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);

        appData = Path.Combine(appData, "PixelPiracy");

        DirectoryInfo di = new DirectoryInfo(appData);

        if (di.Exists == false)
        {
            Directory.CreateDirectory(appData);
            Debug.Log(appData);
        }

        return di;
    }

    public void LoadGame(int slot)
    {
        DirectoryInfo folder = this.GetSaveFolder();

        FileInfo[] files = folder.GetFiles("*.xml");

        foreach (var file in files)
        {
            // Drops the last four characters (".xml"), so "3.xml" becomes "3" and matches slot 3.
            string fileName = file.Name.Substring(0, file.Name.Length - 4);

            if (fileName == slot.ToString())
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(file.FullName);

                StartCoroutine(STATE.instance.XmlLoading(doc));
            }
        }
    }

    public void SaveGame(int slot)
    {
        DirectoryInfo folder = this.GetSaveFolder();

        // Slot 2 gives "2.xml", which overwrites any earlier save for that slot.
        string fileName = string.Format("{0}.xml", slot);

        XmlDocument doc = STATE.instance.XmlDocumentFromGameData();

        doc.Save(Path.Combine(folder.FullName, fileName));
    }

    public static bool HasLegacySave(string saveFileName)
    {
        string executableFolder = QDUtilities.GetExecutableDirectory();

        string fileName = string.Format("{0}", saveFileName);

        DirectoryInfo folder = new DirectoryInfo(executableFolder);

        if (folder.Exists)
        {
            var files = folder.GetFiles();

            foreach (var file in files)
            {
                if (file.Name == fileName)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public bool HasNewSave(string saveFileName)
    {
        DirectoryInfo folder = this.GetSaveFolder();

        FileInfo[] files = folder.GetFiles("*.xml");

        foreach (var file in files)
        {
            // The name is compared exactly, so saveFileName must include the ".xml" extension.
            if (file.Name == saveFileName)
            {
                return true;
            }
        }

        return false;
    }
}

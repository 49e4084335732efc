using System.Xml;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// Class containing methods to handle the loading, saving, and displaying of in-game user text
/// </summary>
public class Language
{
    /// <summary>
    /// String containing name of the current language enumeration value
    /// </summary>
    public static string CurrentLanguage = "English";

    /// <summary>
    /// Index of the current language - used for the button functionality
    /// </summary>
    static int CurrentLanguageIndex;

    /// <summary>
    /// The default dictionary containing keys and English texts
    /// </summary>
    public static Dictionary<string, string> DefaultDictionary = new Dictionary<string, string>();

    /// <summary>
    /// The default dictionary containing English texts and keys, reversed
    /// </summary>
    public static Dictionary<string, string>
        ReverseDefaultDictionary = new Dictionary<string, string>();

    /// <summary>  
    /// Dictionary containing all languages, to load the user text from 
    /// </summary>   
    public static Dictionary<string, Dictionary<string, string>>
        AllLanguages = new Dictionary<string, Dictionary<string, string>>();

    /// <summary>
    /// Used to load external string files in common text file format
    /// </summary>
    public static void LoadExternalStringFiles()
    {
        // The language name is the file name up to its first period, so "French.xml" and
        // "French.v2.xml" feed the same language and the later file replaces the earlier one. Call
        // this after LoadStringFiles. Otherwise the Add there throws on the repeated name, and
        // that built-in file is logged and dropped.
        Debug.Log("Attempting to load external translation files");
        var exeDir = QDUtilities.GetExecutableDirectory();
        Debug.Log(string.Format("Executable directory resolves to '{0}'", exeDir));
        var externalPath = Path.Combine(exeDir, "Mods/Translations");
        DirectoryInfo dir = new DirectoryInfo(externalPath);
        if (dir.Exists)
        {
            try
            {
                Debug.Log("Scanning for external translation string xml files...");
                // Every file is read, whatever its extension. A file that isn't XML throws in
                // Load.
                foreach (FileInfo fileInfo in dir.GetFiles())
                {
                    // Split the filename into components on period
                    var splitName = fileInfo.Name.Split('.');
                    var languageName = splitName[0];
                    if (AllLanguages.ContainsKey(languageName))
                    {
                        // Clear the existing keys when overwriting a language
                        Debug.Log(string.Format("Overwriting {0}", languageName));
                        // Built-in entries are cleared first, so keys missing from the external
                        // file return the not-found message.
                        AllLanguages[languageName].Clear();
                        XmlDocument doc = new XmlDocument();
                        // With a null resolver, external entities and DTDs are not fetched while
                        // loading.
                        doc.XmlResolver = null;
                        doc.Load(fileInfo.FullName);
                        XmlElement root = doc.DocumentElement;
                        if (root != null)
                        {
                            // The foreach casts every child node to XmlElement, so a comment or
                            // text node among the children throws.
                            foreach (XmlElement elem in root.ChildNodes)
                            {
                                if (elem.Name == "String")
                                {
                                    // Add throws on a repeated Key attribute within one file.
                                    AllLanguages[languageName].Add(elem.GetAttribute("Key"),
                                        elem.InnerText.Trim());
                                }
                            }
                        }
                    }
                    else
                    {
                        Debug.Log(string.Format("Adding new language '{0}'", languageName));
                        Dictionary<string, string>
                            languageDictionary = new Dictionary<string, string>();
                        XmlDocument doc = new XmlDocument();
                        doc.XmlResolver = null;
                        doc.Load(fileInfo.FullName);
                        XmlElement root = doc.DocumentElement;
                        if (root != null)
                        {
                            foreach (XmlElement elem in root.ChildNodes)
                            {
                                if (elem.Name == "String")
                                {
                                    languageDictionary.Add(elem.GetAttribute("Key"), elem.InnerText.Trim());
                                }
                            }
                            // The language is registered only when the document has a root
                            // element.
                            AllLanguages.Add(languageName, languageDictionary);
                        }
                    }
                }
                Debug.Log("Done scanning for external translation string xml files...");
            }
            catch (Exception e)
            {
                // The exception is rethrown after logging, so one bad file stops the scan of the
                // remaining files.
                Debug.LogWarning(string.Format("Error in loading external translation string files: {0}",
                    e.Message));
                // Re-throw the exception if thrown
                throw e;
            }
        }
        else
        {
            Debug.Log("Skipping external string file loading; folder not found");
        }
    }

    /// <summary>
    /// Loads the xml string files and saves them in a dictionary for retrieval
    /// </summary>
    public static void LoadStringFiles()
    {
        //We've done this set up to avoid manually adding languages, just save an xml file in the Resources/Translations folder

        //Find all available string files
        TextAsset[] stringFiles = Resources.LoadAll<TextAsset>("Translations");

        //Loop through all the files found, saving the contents to the dictionary matching the designated name
        Dictionary<string, string> tempDictionary;
        // Each resource file is parsed in its own try, so a malformed file is logged and skipped
        // while the others still load.
        for (int i = 0; i < stringFiles.Length; i++)
        {
            //Create a new dictionary to temporarily store the strings in
            tempDictionary = new Dictionary<string, string>();

            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(stringFiles[i].text);
                XmlElement root = doc.DocumentElement;
                if (root != null)
                {
                    foreach (XmlElement elem in root.ChildNodes)
                    {
                        if (elem.Name == "String")
                        {
                            // Special case for default so we can build a dictionary in both directions
                            if (stringFiles[i].name == "Default")
                            {
                                // The forward entry goes in before the duplicate check. When a
                                // text repeats, its key stays in DefaultDictionary with no reverse
                                // entry, and the rest of Default is skipped.
                                DefaultDictionary.Add(elem.GetAttribute("Key"), elem.InnerText.Trim());
                                // Texts in Default must be unique because GetTranslation maps text
                                // back to a single key.
                                if (ReverseDefaultDictionary.ContainsKey(elem.InnerText.Trim()))
                                {
                                    throw new Exception(string.Format(
                                        "Trying to add duplicate Key to default: {0}" , elem.InnerText.Trim()));
                                }
                                ReverseDefaultDictionary.Add(elem.InnerText.Trim(), elem.GetAttribute("Key"));
                            }
                            else
                            {
                                tempDictionary.Add(elem.GetAttribute("Key"), elem.InnerText.Trim());
                            }
                        }
                    }
                }
                //Save the dictionary settings to one of the dictionaries, as long as its not the default encoded one
                if (stringFiles[i].name != "Default")
                {
                    // Add throws if two resource files share a name. The error is caught below,
                    // and the second file is skipped.
                    AllLanguages.Add(stringFiles[i].name, tempDictionary);

                    //Save the appropriate current language index
                    if (stringFiles[i].name == "English")
                    {
                        // This is English's position in insertion order; Count - 1 is the entry
                        // just added.
                        CurrentLanguageIndex = Language.AllLanguages.Count - 1;
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError(string.Format("Error parsing xml string file {0}: '{1}' {2}",
                    stringFiles[i].name, e.Message, e.StackTrace));
            }
        }

        //Grab the current language stored in prefs and update to it
        try
        {
            // A missing pref returns "English" without throwing. A stored name that is no longer
            // loaded is still accepted and resolves to DefaultDictionary.
            string storedLanguage = PlayerPrefs.GetString("PixelPiracy_CurrentLanguage", "English");

            SetLanguage(storedLanguage);
        }
        catch
        {
            //If there are any issues however (meaning there hasn't been a language stored in PlayerPrefs-- first time launching, etc...
            //Default to English
            SetLanguage("English");
        }
    }

    /// <summary>
    /// Sets the current active language
    /// </summary>
    /// <param name="language">Language.</param>
    public static void SetLanguage(string language)
    {
        // No check that the language is loaded: unknown names use DefaultDictionary, and the name
        // is still saved to PlayerPrefs.
        CurrentLanguage = language;
        CurrentLanguageDictionary = GetDictionary(language);

        //Save the current language as a PlayerPref
        PlayerPrefs.SetString("PixelPiracy_CurrentLanguage", language);
    }

    /// <summary>
    /// Cycles through AllLanguages in Dictionary enumeration order and wraps to the first after the
    /// last. If CurrentLanguage is not loaded, it also goes to the first. With no languages loaded,
    /// SetLanguage gets an empty name.
    /// </summary>
    public static void NextLanguage()
    {
        string nextLanguageName = string.Empty;
        bool switchNext = false;
        int index = 0;

        foreach (var kvp in AllLanguages)
        {
            if (index == 0)
                nextLanguageName = kvp.Key;

            if (switchNext)
            {
                nextLanguageName = kvp.Key;
                break;
            }
            // When the current language is last, switchNext is never set and the first name is
            // kept, which gives the wrap.
            if (kvp.Key.Equals(CurrentLanguage) && index < AllLanguages.Count - 1)
                switchNext = true;

            index += 1;
        }
        SetLanguage(nextLanguageName);
    }

    /// <summary>
    /// Gets translated text by Key using CurrentLanguage
    /// </summary>
    public static string GetTranslationByKey(string key)
    {
        return GetTranslationByKey(key, Language.CurrentLanguage);
    }

    /// <summary>
    /// Gets text by Key and target language
    /// </summary>
    /// <returns>The translation.</returns>
    /// <param name="key">Key.</param>
    /// <param name="targetLanguageName">Target language name.</param>
    public static string GetTranslationByKey(string key, string targetLanguageName)
    {
        //Return the appropriate string from the dictionary
        if (GetDictionary(targetLanguageName).ContainsKey(key))
        {
            // An unknown language falls back to DefaultDictionary. A missing key returns a message
            // naming the language, not the key.
            return GetDictionary(targetLanguageName)[key];
        }
        else
        {
            return string.Format("Translation not found in dictionary '{0}'!", targetLanguageName);
        }
    }

    /// <summary>
    /// Gets the translation.
    /// </summary>
    /// <returns>The translation.</returns>
    /// <param name="text">English text</param>
    /// <param name="targetLanguageName">Target language name</param>
    public static string GetTranslation(string text, string targetLanguageName)
    {
        // Check the reverse dict to see if the text is something we know
        if (Language.ReverseDefaultDictionary.ContainsKey(text))
        {
            // English text is mapped to its key through the reverse dictionary, then that key is
            // looked up in the target language. Unknown or untranslated text comes back unchanged.
            var belongsToKey = Language.ReverseDefaultDictionary[text];
            var dict = Language.GetDictionary(targetLanguageName);
            if (dict.ContainsKey(belongsToKey))
                return dict[belongsToKey];
        }

        // Fallback to default, return text unchanged
        return text;
    }

    /// <summary>
    /// Gets the translation using CurrentLanguage
    /// </summary>
    public static string GetTranslation(string text)
    {
        return Language.GetTranslation(text, Language.CurrentLanguage);
    }

    /// <summary>
    /// Gets the dictionary.
    /// </summary>
    /// <returns>The dictionary.</returns>
    /// <param name="languageName">Language name.</param>
    public static Dictionary<string, string> GetDictionary(string languageName)
    {
        // An unknown name falls back to DefaultDictionary, so a non-null name never yields null.
        if (AllLanguages.ContainsKey(languageName))
            return AllLanguages[languageName];

        return DefaultDictionary;
    }

    /// <summary>
    /// Set only by SetLanguage; it is null before the first call.
    /// </summary>
    public static Dictionary<string, string> CurrentLanguageDictionary;

}

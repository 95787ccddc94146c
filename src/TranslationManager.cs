/*
 * Loads every language text asset into its own dictionary once, on first access through
 * GetInstance, and then looks up keys in the current language, falling back to English. Load takes
 * the current language from the stored SettingsManager id, or from the system language when that
 * id is -1 or unknown, and uses id 0 when neither matches. SetLanguageId changes the language,
 * writes the id back to SettingsManager and makes every TranslatorHelper and TabManager in the
 * scene refresh its text. Keys are stored lowercased and prefixed with "@", so lookups must pass
 * keys that already begin with "@".
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/**
 * Manages all of the localization strings in the program.  Generally should
 * be accessed via its static function, GetTranslation
 */
public class TranslationManager : ScriptableObject
{
    /** Manage a single state instance of the TranslationManager, since there
     * should be no reason to have more than one. */
    static TranslationManager instance = null;

    /// <summary>
    /// Maps each language id to a lowercased name used as the translations key. That name must
    /// equal the lowercased name of an asset loaded from languagesPaths, or _getTranslation finds
    /// no dictionary for it.
    /// </summary>
    public Dictionary<int, String> languages = new Dictionary<int, String> { { 0, "english" }, { 1, "russian" } };
    /// <summary>
    /// Resources paths that Load reads in order. The name of each loaded asset becomes its language
    /// key.
    /// </summary>
    public string[] languagesPaths = new string[] {"Languages/english", "Languages/russian"};

    /** Dictionary of Dictionaries, Language -> {Translation Ref} -> {Translation} */
    private Dictionary<string, Dictionary<string, string>>
        translations = new Dictionary<string, Dictionary<string, string>>();

    /** Current language we're using. */
    private string currentLanguageStr = "english";
    private int currentLanguageId;

    /** Must use GetInstance, to make sure raw strings are loaded.  Can't do it
     * in construction precisely because ScriptableObjects can't have a
     * constructor. */
    public TranslationManager() { }

    static char[] separator = new char[] { '=' };

    public static TranslationManager GetInstance()
    {
        // The instance is created lazily and loaded at once, so every static accessor sees filled
        // dictionaries.
        if (instance == null) {
            instance = ScriptableObject.CreateInstance<TranslationManager>();
            instance.Load();
        }
        return instance;
    }

    public static int CurrentLanguageId()
    {
        return GetInstance().currentLanguageId;
    }

    public static void SetLanguageId(int id)
    {
        // An unknown id is logged and replaced by 0, the first language.
        if (!GetInstance().languages.ContainsKey(id)) {
            Debug.LogError("No Such lang id: " + id);
            id = 0;
        }
        GetInstance().currentLanguageId = id;
        GetInstance().currentLanguageStr = GetInstance().languages[id];

        // The chosen id is stored in SettingsManager so that Load starts with it on the next run.
        SettingsManager.languageId = id; 

        //refresh labels
        foreach (TranslatorHelper label in GameObject.FindObjectsOfType<TranslatorHelper>()){
            // Labels and tabs already on screen keep their old text until they are refreshed here.
            label.Refresh();
        }

        foreach (TabManager tab in GameObject.FindObjectsOfType<TabManager>()){
            tab.RefreshTranslation();
        }
    }

    /** Do the actual work of loading languages from disk into memory */
    private void Load()
    {
        foreach (String s in languagesPaths)
        {
            // Every asset is parsed into its own dictionary before the current language is chosen.
            TextAsset lang = Resources.Load(s, typeof(TextAsset)) as TextAsset;
            AddLanguage(lang);
        }

        int langId = SettingsManager.languageId;
        String lang_str = null;
        // An id of -1 or one not in languages falls back to the system language name, such as
        // "russian", when it matches a known language, and otherwise to id 0.
        if (langId == -1 || !languages.ContainsKey(langId)) {
		    lang_str = Application.systemLanguage.ToString().ToLower();
		    if (!languages.ContainsValue(lang_str))
		    {
		        lang_str = languages[0];
		        langId = 0;
	        } else {
                //get id of language
                foreach (int key in languages.Keys) {
                    if (languages[key] == lang_str) {
                        langId = key;
                        break;
                    }
                }    
            }
        } else {
            lang_str = languages[langId];
        }

        currentLanguageId = langId;
        currentLanguageStr = lang_str.ToLower();
    }

    /** Add an individual translation in the language's dictionary. */
    private void AddTranslation(string lang, string key, string value)
    {
        // Keys are lowercased and prefixed with "@", so the file key "Title" is stored as
        // "@title". A repeated key in one file makes Dictionary.Add throw.
        translations[lang.ToLower()].Add("@" + key.ToLower(), value);
    }

    /** Take a textasset from disk, loaded into the properties files, and then
     * turn them into the dictionaries with proper subloading. */
    private void AddLanguage(TextAsset text)
    {
        string lang = text.name;
        translations.Add(lang.ToLower(), new Dictionary<string, string>());

        // Split the properties file into lines
        string[] lines = text.text.Split("\n".ToCharArray());
        foreach (string line in lines)
        {
            if (line.StartsWith("#") || line.StartsWith("//")) { // Ignore comments
                continue;
            }
            if (line.Length < 8) { // Ignore anything that doesn't perhaps match '"key"="value".
                continue;
            }
        
            string[] items = line.Split(separator, 2); // Split into "key" and "value".
            if (items.Length != 2) { // Empty line or something else weird.
                Debug.LogError("Language Parser error: wrong number of '=' line: " + line);
                continue;
            }
            // Example: for the line "title" = "Hello"; the split at the first '=' gives a key
            // trimmed to title and a value trimmed of spaces, the semicolon and its quotes to
            // Hello. Because the split has a limit of 2, any later '=' stays in the value.
            string key = items[0].TrimEnd(" \"\t\r".ToCharArray()).TrimStart(new Char[] { '\"' });
            string value = items[1].TrimStart(" \t".ToCharArray()).TrimEnd(" \t;\r".ToCharArray());
            if (value.StartsWith("\"")) {
                value = value.Substring(1);
            }
            if (value.EndsWith("\"")) {
                value = value.Substring(0, value.Length - 1);
            }
            AddTranslation(lang, key, value);
        }
    }

    public static string GetTranslation(string key)
    {
        return GetInstance()._getTranslation(key);
    }

    /**
     * Getter function to handle all of the ugly null checks that
     * would otherwise make code that uses strings ugly to read and
     * handled.  */
    public string _getTranslation(string key)
    {
        //* Check that the current language is there
        Dictionary<string, string> lang;
        // If the language is missing, the key itself is returned so the caller still has something
        // to show.
        if (!translations.TryGetValue(currentLanguageStr, out lang)) {
            Debug.Log("Error, language: " + currentLanguageStr + " not found");
            return key;
        }

        string value;
        // The key is only lowercased here, not prefixed, so callers pass "@title". On a miss,
        // English is tried unless it is already the current language, and the raw key is returned
        // when that also misses.
        if (!lang.TryGetValue(key.ToLower(), out value)) {
            Debug.Log("Error, value: " + key + " not found in lang: " + currentLanguageStr);
	        if (!currentLanguageStr.Equals("english")  &&  translations.TryGetValue("english", out lang))
            {
                if (!lang.TryGetValue(key.ToLower(), out value))
                {
                    Debug.Log("Error, value: " + key + " not found in English lang");
                    return key;
                } else {
                    return value;  //defaulting to English
                }
            }
            else
            {
                Debug.Log("Error, value: " + key + " not found in English lang");
                return key;
            }
        } 
        return value;
    }

}

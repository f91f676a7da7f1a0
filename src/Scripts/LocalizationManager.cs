/*
 * Holds the localized strings, loaded once from a JSON text asset in Resources, and answers key
 * lookups. LoadLocalizedText must be called before GetLocalizedValue, because until then the
 * dictionary is null; GetIsReady reports whether loading has finished.
 */
using System.Collections.Generic;
using UnityEngine;

 public static class LocalizationManager {
	/// <summary>
	/// Starts with a new dictionary each time, and when a key repeats, its last value wins.
	/// </summary>
	public static void LoadLocalizedText(string path){
		localizedText = new Dictionary<string, string> ();
		TextAsset textAsset = Resources.Load<TextAsset>(path);
		JsonClasses.LocalizationData data = JsonUtility.FromJson<JsonClasses.LocalizationData>(textAsset.text);
		if (data == null) {
			Utils.LOG_ERROR("LocalizationData data is empty");
		}

		for(int i = 0; i < data.items.Length; i++)
		{
			if (localizedText.ContainsKey (data.items [i].key)) {
				localizedText [data.items [i].key] = data.items [i].value;
			} else {
				localizedText.Add (data.items[i].key, data.items[i].value);
			}
		}

		isReady = true;
	}

    /// <summary>
    /// Returns "Not found" for an unknown key, and keeps the answer in the shared static result.
    /// </summary>
    public static string GetLocalizedValue(string key)
    {
        result = missingTextString;
        if (localizedText.ContainsKey(key))
        {
            result = localizedText[key];
        }

        return result;
    }

    public static bool GetIsReady()
    {
        return isReady;
    }

    static Dictionary<string, string> localizedText;
    static bool isReady = false;
    static string result;

    static string missingTextString = "Not found";
    }

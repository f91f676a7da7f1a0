using System.Collections.Generic;
using UnityEngine;

 public static class LocalizationManager {
	public static void LoadLocalizedText(string path){
		localizedText = new Dictionary<string, string> ();
		TextAsset _text = Resources.Load<TextAsset>(path);
		JsonClasses.LocalizationData items = JsonUtility.FromJson<JsonClasses.LocalizationData>(_text.text);
		if (items == null) {
			Utils.LOG_ERROR("LocalizationData data is empty");
		}

		for(int i = 0; i < items.items.Length; i++)
		{
			if (localizedText.ContainsKey (items.items [i].key)) {
				localizedText [items.items [i].key] = items.items [i].value;
			} else {
				localizedText.Add (items.items[i].key, items.items[i].value);
			}
		}

		isReady = true;
	}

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

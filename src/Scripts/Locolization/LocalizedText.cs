/*
 * Keeps a UI Text showing the localized string for key, re-reading it on a slow timer rather than
 * every frame, so language changes show up within one interval.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class LocalizedText : MonoBehaviour
{
    public string key;

    protected Text myText;
    protected WaitForSeconds myDelay;

    void Start()
    {
        myDelay = new WaitForSeconds (GameConstants.SlowUpdateTime);
        StartCoroutine (SlowUpdate (GameConstants.SlowUpdateTime));
    }

    IEnumerator SlowUpdate(float time)
    {
        // The loop ends once the object is inactive, so updates stop until Start runs again.
        while (gameObject.activeSelf) {
            SlowUpdate ();            
            yield return myDelay;
        }
    }

    void SlowUpdate()
    {
        // The Text is looked up lazily on the first tick and then cached.
        if (myText == null) {
            myText = GetComponent<Text> ();
        }
                            myText.text = LocalizationManager.GetLocalizedValue(key);
    }
}

/*
 * Shows a short "lucky" indicator. Awake registers the instance and destroys the GameObject unless
 * the active skills include "itemskill.giftsmult". ShowBeenLucky shows activateMe and emits one
 * particle from each emitter for the given time (3 s by default), only while the left-arm item is
 * "LuckySword" and Katana is positive.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HorseshoeController : MonoBehaviour
{
    public static HorseshoeController Instance;

    public GameObject activateMe;
    public ParticleSystem[] emittors;
    protected Coroutine _showForTimeCor;
    public void Awake()
    {
        // Instance is set before the possible Destroy. Once the object is destroyed, Unity's null
        // check treats Instance as null, so ShowBeenLucky skips it.
        Instance = this;
        if (!GameConstants.WearbaleItems.activeSkills.Exists(x => x.Id == "itemskill.giftsmult"))
        {
            Destroy(gameObject);
        }
    }
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }
    void ShowForTime(float time)
    {
        // Stops the earlier timer so that it cannot hide the indicator during a newer show; the
        // latest call decides when it hides.
        if(_showForTimeCor != null)
        {
            StopCoroutine(_showForTimeCor);
        }
        _showForTimeCor = StartCoroutine(ShowForTimeCor(time));
    }
    IEnumerator ShowForTimeCor(float time)
    {
        activateMe.SetActive(true);
        emittors.ToList().ForEach(x => x.Emit(1));

        yield return new WaitForSeconds(time);
        activateMe.SetActive(false);
    }
    static bool CanShow()
    {
        WearableItem leftArmWear = GameConstants.WearbaleItems.PuttedOnItems["leftarm"];
        if(leftArmWear != null && leftArmWear.Id == "LuckySword" && 
            GameConstants.Katana > 0)
        {
            return true;
        }
        return false;
    }
    public static void ShowBeenLucky(float time = 3f)
    {
        if(CanShow() && Instance != null)
        {
            Instance.ShowForTime(time);
        }
    }
}

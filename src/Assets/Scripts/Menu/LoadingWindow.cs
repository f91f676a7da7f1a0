/*
 * Shows a loading overlay while a scene loads asynchronously. The canvas is enabled, a spinner
 * turns and pulses, and the background alpha rises, all timed from startTime over forTime seconds.
 * The static LoadScene goes through the Instance most recently set in Awake.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UniRx;

public class LoadingWindow : MonoBehaviour
{
    public static LoadingWindow Instance;

    public Canvas myCanvas;
    public GameObject rollAround;
    public Image backgroundImage;

    protected Coroutine rollingAround;
    protected Coroutine changeColorRoutine;
    protected float startTime;
    protected float forTime = 4;

    private void Awake()
    {
        Instance = this;
    }

    public static void LoadScene(string sceneName)
    {
        if (Instance != null)
            Instance.LoadSceneDynamic(sceneName);
        else
            Debug.Log("No instance");
    }

    void LoadSceneDynamic(string sceneName)
    {
        // If any reference is missing or the scene name is empty, it only logs. The load runs
        // through a UniRx observable tied to this object, with empty handlers.
        if (myCanvas != null && rollAround != null && backgroundImage != null && !string.IsNullOrEmpty(sceneName))
        {
            SceneManager.LoadSceneAsync(sceneName).AsAsyncOperationObservable().Do(x => { }).
            Subscribe(_ =>
            {

            }).AddTo(this);
            startTime = Time.time;
            myCanvas.enabled = true;
            // Both coroutines are restarted so that older loops from a previous call do not keep
            // running.
            if (rollingAround != null)
                StopCoroutine(rollingAround);
            if (changeColorRoutine != null)
                StopCoroutine(changeColorRoutine);
            rollingAround = StartCoroutine(Rolling(rollAround));
            changeColorRoutine = StartCoroutine(ChangeTransparency(backgroundImage));
            rollAround.transform.Pulsate(3f, 1.05f, 3f, 0f, 100, 1f);
        }
        else
            Debug.Log("Emty fields");

    }


    float startRotate = -2;
    float targetRotate = -10;
    Vector3 rotateVector = new Vector3(0, 0, -1);
    IEnumerator Rolling(GameObject rollMe)
    {
        while (true)
        {
            // The spin per frame goes from -2 to -10 degrees over forTime. Lerp clamps the
            // fraction, so at 2 s it is -6 and after 4 s it stays at -10.
            rotateVector.z = Mathf.Lerp(startRotate, targetRotate, (Time.time - startTime) / forTime);
            rollMe.transform.Rotate(rotateVector);
            yield return null;
        }
    }

    float startAlpha = 0.6f;
    float targetAlpha = 0.9f;
    Color setMeColor;
    IEnumerator ChangeTransparency(Graphic changeMe)
    {
        setMeColor = changeMe.color;
        while (true)
        {

            // Alpha rises from 0.6 to 0.9 over 4 s and then holds. The other color channels come
            // from the image's color, copied once at the start.
            setMeColor.a = Mathf.Lerp(startAlpha, targetAlpha, (Time.time - startTime) / forTime);
            changeMe.color = setMeColor;
            yield return null;
        }

    }

    void Start()
    {

    }

    void Update()
    {

    }
}

/*
 * Grows a UI window from a tenth of its size to full size over half a second while sliding its
 * local position to its parent's origin. Nothing runs until Init is called, because Start and
 * Update are empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AppearingWindow : MonoBehaviour
{
    private RectTransform _thisRect;
    private Coroutine _processRoutine;
    private float _pause = 0.01f;
    private float _step = 0.1f;

    public void Init()
    {
        _thisRect = GetComponent<RectTransform>();

        StartSmoothAppearing();
    }

    private void StartSmoothAppearing()
    {
        if (_processRoutine == null)
        {
            StartCoroutine(SmoothAppearingProcess());
        }
    }

    private IEnumerator SmoothAppearingProcess()
    {
        Vector3 startSize = new Vector3(0.1f, 0.1f, 0.1f);
        Vector3 targetSize = new Vector3(1, 1, 1);
        Vector3 startPos = transform.localPosition;
        // A zero vector, so the window ends centred on its parent's local origin.
        Vector3 targetPos = new Vector3();

        float timeForAppearing = 0.5f;
        float startTime = Time.time;
        float deltaTime = (Time.time - startTime);

        // The elapsed time is checked before it is updated, so the last pass can have fractJourney
        // above 1. Mathf.Lerp clamps t, so that pass lands exactly on the target position and
        // size.
        while (deltaTime <= timeForAppearing)
        {
            deltaTime = (Time.time - startTime);
            float fractJourney = deltaTime / timeForAppearing;

            transform.localPosition = ExtentionToVector3.Lerp(startPos, targetPos, fractJourney);
            transform.localScale = ExtentionToVector3.Lerp(startSize, targetSize, fractJourney);

            // At frame rates below 100 fps, this 0.01 s wait resumes on the next frame.
            yield return new WaitForSeconds(_pause);
        }
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}

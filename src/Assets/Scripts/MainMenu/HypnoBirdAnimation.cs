/*
 * Cycles an Image through sprite frames forever in a coroutine started from Start. Each step sets
 * the frame, resizes the image to it, calls SmoothMove toward top or bottom, then waits delay
 * seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Random = UnityEngine.Random;


/// <summary>HypnoBird animation</summary>
public class HypnoBirdAnimation : MonoBehaviour
{
    [Tooltip("Transform for Level1 - 3 position")]
    public Transform top;

    [Tooltip("Transform for Level4 - 6 position")]
    public Transform bottom;

    [Tooltip("Image for changing frames")]
    public Image changeMe;

    [Tooltip("Sprite frames")]
    public Sprite[] Frames;

    [Tooltip("Delay before next frame")]
    public float delay;


    // Use this for initialization
    void Start()
    {
        StartCoroutine(Animation());
    }

    // Update is called once per frame
    void Update()
    {

    }

    #region Coroutines
    IEnumerator Animation()
    {
        while (true)
        {
            for (int i = 0; i < Frames.Length; i++)
            {
                changeMe.sprite = Frames[i];
                changeMe.SetNativeSize();

                // Indices 1 and 2 head to bottom over delay / 2, and every other index heads to
                // top over delay / 4; with delay 1 that is 0.5 s versus 0.25 s.
                if (i == 1 || i == 2)
                {
                    changeMe.transform.SmoothMove(bottom, delay / 2, true, 0f, true);
                }
                else
                {
                    changeMe.transform.SmoothMove(top, delay / 4, true, 0f, true);
                }

                yield return new WaitForSeconds(delay);
            }
            // An empty Frames array skips the for loop, so this yield keeps the endless loop from
            // running without ever yielding.
            yield return null;
        }
    }
    #endregion
}

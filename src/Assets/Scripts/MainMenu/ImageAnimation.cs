using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Random = UnityEngine.Random;


public class ImageAnimation : MonoBehaviour
{
    //image for changing frames
    public Image changeMe;

    //sprite frames
    public Sprite[] Frames;

    //delay before next frame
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
            for (int i = 0; i < Frames.Length; i++) { 
            changeMe.sprite = Frames[i];
                changeMe.SetNativeSize();
                yield return new WaitForSeconds(delay);
            }
            yield return null;
        }
    }
    #endregion
}

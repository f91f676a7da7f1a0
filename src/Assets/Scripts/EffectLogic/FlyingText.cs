/*
 * Moves a UI text down the screen each frame and fades its alpha from the starting value to 50/255
 * over one second, then destroys the object. Init must run first, because it caches the parent
 * Canvas and starts the fade. Step size and direction depend on whether a Player exists and on the
 * parent canvas's render mode.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class FlyingText : MonoBehaviour
{
    public Text text;

    protected Coroutine _moveDown;
    protected Coroutine _becomeTransparent;
    
    protected Canvas parentCanvas;

    protected float _speed = 150;
    protected float _lifeTime = 1.0f;
    /// <summary>
    /// Byte alpha of 50 out of 255, about 0.196 as a float.
    /// </summary>
    protected byte _alphaLow = 50;

    protected Vector3 _defaultWay = new Vector3(0, -1, 0);

    float nextStep = 0;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        RunOnWay();
    }

    private void RunOnWay()
    {
        if (Player.Instance != null)
        {
            // With a player, the speed follows Utils.GetNewFallingPosition scaled by 150; positive
            // values move the text down.
            nextStep = Time.deltaTime * Utils.GetNewFallingPosition() * _speed;
        }
        else if (parentCanvas.renderMode == RenderMode.ScreenSpaceCamera)
        {
            // nextStep multiplies a downward vector, so these negative values move the text up: 2
            // units per second on camera-space canvases, and 80 in any other render mode.
            nextStep = Time.deltaTime * -2;
        }
        else
        {
            nextStep = Time.deltaTime * -80;
        }

        transform.position += nextStep * _defaultWay;
    }

    public void Init(string textToSet, int size, Color itsColor)
    {
        // parentCanvas stays null when the parent has no Canvas; RunOnWay reads it only when no
        // Player exists.
        parentCanvas = transform.parent.GetComponent<Canvas>();

        text.text = textToSet;
        text.color = itsColor;
        text.fontSize = size;

        _becomeTransparent = StartCoroutine(SmoothDecreaseAlpha(text, _alphaLow, _lifeTime));
    }

    private IEnumerator SmoothDecreaseAlpha(Graphic changeMe, byte toThisAlpha, float forTheTime)
    {
        float startTime = Time.time;
        float startAlpha = changeMe.color.a;
        // Converts the byte alpha to the 0 to 1 float range used by Color.
        float resultAlpha = ((Color)new Color32(0, 0, 0, toThisAlpha)).a;
        float deltaTime = Time.time - startTime;

        // The loop tests the current alpha, not the elapsed time. Fading from 1.0 at fractJourney
        // 0.5 gives alpha of about 0.6. Once Lerp clamps at 1, the alpha equals resultAlpha and
        // the loop ends. If the alpha already starts at or below 50/255, the object is destroyed
        // at once.
        while (changeMe.color.a > resultAlpha)
        {
            deltaTime = Time.time - startTime;
            float fractJourney = deltaTime / forTheTime;

            changeMe.color = new Color(changeMe.color.r,
                                       changeMe.color.g,
                                       changeMe.color.b,
                                       Mathf.Lerp(startAlpha,
                                                  resultAlpha,
                                                  fractJourney));
            yield return null;
        }

        Destroy(gameObject);
    }
}

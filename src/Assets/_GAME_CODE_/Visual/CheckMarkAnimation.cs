/*
 * Each time the object is enabled, a coroutine restarts that grows checkMarkImage's uniform scale
 * from 1 to 2 over about one second. It steps every 0.1 s rather than every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class CheckMarkAnimation : MonoBehaviour
{
    private float startSize = 1;
    private float finalSize = 2;
    private float animationLen = 1f;
    private float pause = 0.1f;
    
    public GameObject checkMarkImage;

    private Coroutine _checkboxAnim;

    void OnEnable()
    {
        StartAnimation();
    }

    void Start()
    {
    }

    void Update()
    {
    }

    void StartAnimation()
    {
        if (_checkboxAnim != null)
            StopCoroutine(_checkboxAnim);
        _checkboxAnim = StartCoroutine(AppearCheckbox(checkMarkImage, finalSize, animationLen));
    }

    /// <summary>
    /// Each step sets the size from the elapsed fraction, giving about 1.1, 1.2 and so on. On the
    /// last step the fraction can exceed 1, and Mathf.Lerp clamps it so the scale ends at exactly
    /// 2.
    /// </summary>
    IEnumerator AppearCheckbox(GameObject checkbox, float resultSize, float forTime)
    {
        float startTime = Time.time;
        float deltaTime = Time.time - startTime;
        float startSize = this.startSize;
        while (deltaTime < forTime)
        {
            deltaTime = Time.time - startTime;
            float fractJourney = deltaTime / forTime;
            float lerp = Mathf.Lerp(startSize, resultSize, fractJourney);
            SetSize(ref checkbox, lerp);
            yield return new WaitForSeconds(pause);
        }
        // Cleared so StartAnimation sees that no routine is running.
        _checkboxAnim = null;
    }

    void SetSize(ref GameObject resizeMe, float size)
    {
        resizeMe.transform.localScale = new Vector3(size, size, size);
    }
}

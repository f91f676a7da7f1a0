/*
 * Keeps a child shadow sprite in step with the parent and the weather flag. Start sets the offset
 * and snaps the alpha to its target. Each frame, Update fades the alpha toward that target and
 * mirrors the offset based on the parent's yaw.
 */
using UnityEngine;

public class Shadow : MonoBehaviour
{
    private SpriteRenderer sr;

    public bool isHorisontalShadow;
    private float nextTime;
    private float x_Indent = 0.03f;
    private void Start()
    {
        transform.localPosition = new Vector3(x_Indent, isHorisontalShadow ? 0 : x_Indent, 0f);
        sr = GetComponent<SpriteRenderer>();
        // Starts at the final alpha so no fade plays on spawn; Update only fades after the flag
        // changes.
        sr.color = new Color(0f, 0f, 0f, GameConstants.Weather.isShadowEnabled ? 0.4f : 0f);
    }
    private void Update()
    {
        bool dir = GameConstants.Weather.isShadowEnabled;

        // Fades in until just under the 0.4 start value and fades out to zero; the last step can
        // overshoot slightly.
        if ((dir && sr.color.a < 0.39215687f) || (!dir && sr.color.a > 0f))
        {
            
            nextTime -= Time.deltaTime;
            // Over one TimeToChange the summed steps equal 1/2.55, about 0.39, so a full fade
            // takes roughly TimeToChange seconds.
            var deltaAlpha = (dir ? 1 : -1) * (Time.deltaTime / GameConstants.Weather.TimeToChange) / 2.55f;
            sr.color = new Color(0f, 0f, 0f, sr.color.a + deltaAlpha);
        }

        var xSign = 1;
        var ySign = 1;
        // With a parent yaw of 135°, cos < 0 and sin > 0, so both signs flip and a vertical shadow
        // sits at (-0.03, 0.03).
        if (Mathf.Cos(transform.parent.transform.eulerAngles.y * Mathf.Deg2Rad) < 0)
        {
            xSign = -1;
        }
        if (Mathf.Sin(transform.parent.transform.eulerAngles.y * Mathf.Deg2Rad) > 0)
        {
            ySign = -1;
        }
        transform.localPosition = new Vector3(x_Indent * xSign, isHorisontalShadow ? 0 : -x_Indent * ySign, 0f);
    }
}

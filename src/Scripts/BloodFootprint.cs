/*
 * Each footprint takes a random sprite on start, then each frame slides toward negative z by
 * Utils.GetNextStep and destroys itself below UnityScreenMin; it stays still during game over.
 */
using UnityEngine;

public class BloodFootprint : MonoBehaviour
{
    public SpriteRenderer sr;

    private float nextStep;

    private static Vector3 myBack = new Vector3(0, 0, -1);
    /// <summary>
    /// Static scratch vector shared by all instances, and fully rewritten before each use in
    /// Update.
    /// </summary>
    private static Vector3 myStep = new Vector3(0, 0, 0);

    private void Start()
    {
        sr.sprite = InitializeTTT.Instance.GetFootprintSprite(Utils.RandomRange(0, 116));
    }

    void Update()
    {
        if (GameConstants.isGameOver) return;

        nextStep = Utils.GetNextStep();
        myStep = transform.position + (nextStep) * myBack;
        myStep.z = Utils.RoundToNearestPixel(myStep.z);
        transform.position = myStep;
        if (transform.position.z < GameConstants.Game.UnityScreenMin)
        {
            Destroy(gameObject);
        }
    }
}

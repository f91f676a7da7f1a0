/*
 * Every physics step, once more than 0.5 s have passed since the last burst, spawns three
 * Footprint copies (i = 0, 1, 2) around the parent's position with random x jitter. It destroys
 * itself once its z falls below UnityScreenMin.
 */
using UnityEngine;

public class BrokenScosser : MonoBehaviour
{
    private float lastTime = 0.0f;
    private float TimeBetweenFootprint = 0.5f;
    private float startTime;

    private void Start()
    {
        startTime = Time.time;
    }
    
    void FixedUpdate()
    {
        if (transform.position.z < GameConstants.Game.UnityScreenMin)
        {
            Destroy(gameObject);
        }
        if (GameConstants.isGameOver) return;
        if (lastTime + TimeBetweenFootprint < Time.time)
        {
            lastTime = Time.time;
            for (int i = 0; i <= 2; i++)
            {
                GameObject go = Instantiate(Resources.Load("Prefabs/Blood/Footprint/Footprint")) as GameObject;
                go.name = "BrokenScosser";
                // The upper bound of the z jitter grows with time since Start; for example, 2 s
                // after Start the offset subtracted from the parent's z ranges from -0.3 to 2.3.
                go.transform.position = new Vector3(gameObject.transform.parent.position.x - Utils.RandomRange(-0.2f, 0.2f), gameObject.transform.parent.position.y, gameObject.transform.parent.position.z - Utils.RandomRange(-0.3f, 0.3f + (Time.time - startTime)));
                go.transform.eulerAngles = gameObject.transform.parent.eulerAngles;
            }
        }
    }
}

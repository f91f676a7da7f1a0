/*
 * Spawns a Footprint prefab copy at the tracked transform's position and rotation at most once per
 * TimeBetweenFootprint seconds. The prefab is loaded once into a static shared by all managers,
 * and spawning pauses while the game is over.
 */
using UnityEngine;

public class BloodFootprintManager : MonoBehaviour
{
    public Transform position;
    private float lastTime = 0.0f;
    public static GameObject footPrintGo = null;
    
    private bool inited = false;
    private bool skipNextFrame = false;
    
    private float TimeBetweenFootprint = 0.25f;

    private void Start()
    {
        if (footPrintGo == null)
        {
            footPrintGo = Resources.Load<GameObject>("Prefabs/Blood/Footprint/Footprint");
        }
        inited = true;
    }

    void Update()
    {
        if (!inited) return;

        if (GameConstants.isGameOver) return;

        // After a spawn the next frame is skipped entirely, so that Update neither checks the
        // timer nor spawns.
        if (skipNextFrame)
        {
            skipNextFrame = false;
            return;
        }
        
        if (lastTime + TimeBetweenFootprint < Time.time)
        {
            lastTime = Time.time;
            GameObject go = Instantiate(footPrintGo);
            go.name = "Footprint";
            go.transform.position = position.position;
            go.transform.eulerAngles = position.eulerAngles;
            
            skipNextFrame = true;
        }
    }
} 

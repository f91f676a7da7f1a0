/*
 * Reacts to the sprite currently shown by sr. One sprite name, or game over, stops all four
 * particle emitters. Another stops blood spawning for good, and a third creates a single
 * AlienBlood item three levels up the hierarchy. While blood is active, each FixedUpdate starts
 * StartBlood, which spawns a burst of four Footprint copies across the parent's x at most every
 * 0.06 s.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BrokenTits : MonoBehaviour
{
    public Animator animator;
    public SpriteRenderer sr;

    public ParticleSystem particle1;
    public ParticleSystem particle2;
    public ParticleSystem particle3;
    public ParticleSystem particle4;
    
    private float lastTime = 0.0f;
    private float TimeBetweenFootprint = 0.06f;
    private float startTime;

    private bool StopBlood = false;
    private bool AlienBlood = false;

    protected static GameObject footprintGo;
    protected static GameObject bloodGo;

    protected static string brTit11 = "BrockenTits_11";
    protected static string brTit22 = "BrockenTits_22";
    protected static string brTit19 = "BrockenTits_19";

    /// <summary>
    /// Loads both shared prefabs; only footprintGo is null-checked, so the pair is always loaded
    /// together.
    /// </summary>
    public static void LoadAll()
    {
        if (footprintGo == null)
        {
            footprintGo = Resources.Load<GameObject>("Prefabs/Blood/Footprint/Footprint");
            
            bloodGo = Resources.Load<GameObject>("Prefabs/Items/AlienBlood");
        }
    }

    private void Start()
    {
        animator.speed = 1.3f;
        startTime = Time.time;

        if (footprintGo == null)
        {
            footprintGo = Resources.Load<GameObject>("Prefabs/Blood/Footprint/Footprint");

            bloodGo = Resources.Load<GameObject>("Prefabs/Items/AlienBlood");
        }
    }
    
    void FixedUpdate()
    {
        if (transform.position.z < GameConstants.Game.UnityScreenMin)
        {
            Destroy(gameObject);
        }
        // With no sprite assigned yet there is no name to compare, so the step stops here.
        if (sr.sprite == null)
        {
            return;
        }
        if (sr.sprite.name.Equals(brTit11) || GameConstants.isGameOver)
        {
            particle1.enableEmission = false;
            particle2.enableEmission = false;
            particle3.enableEmission = false;
            particle4.enableEmission = false;
        }

        if (sr.sprite.name.Equals(brTit22))
        {
            StopBlood = true;
        }
        
        // The AlienBlood flag makes this spawn happen only once, even if the brTit19 sprite stays
        // shown over several steps.
        if (sr.sprite.name.Equals(brTit19) && !AlienBlood)
        {
            AlienBlood = true;
            // The item is parented to the great-grandparent at local y -0.16, so it is positioned
            // relative to that ancestor, not to this object.
            GameObject alienBlood = Instantiate(bloodGo, gameObject.transform.parent.transform.parent.transform.parent);
            alienBlood.transform.localPosition = new Vector3(0, -0.16f, 0);
            alienBlood.name = "AlienBlood";
            
            JsonClasses.ItemParams param = new JsonClasses.ItemParams();
            param.ID = "AlienBlood";
            param.Sound = "Sounds/take_bonus2";
            
            alienBlood.GetComponent<Item>().Initialize(param);
        }
        
        if (GameConstants.isGameOver || StopBlood) return;
        
        StartCoroutine(StartBlood());
    }
    
    /// <summary>
    /// Runs one timed burst and ends. i takes 0, 3, 6, 9, giving x offsets -0.5, -0.2, 0.1 and 0.4
    /// from the parent's x. The yield before i == 6 delays the last two spawns until the coroutine
    /// resumes, and lastTime is already set, so no second burst starts meanwhile.
    /// </summary>
    private IEnumerator StartBlood()
    {
        if (lastTime + TimeBetweenFootprint < Time.time)
        {
            lastTime = Time.time;
            for (int i = 0; i <= 10; i+=3)
            {
                if (i == 6)
                {
                    yield return null;
                }
                GameObject go = Instantiate(footprintGo);
                go.name = "BrokenTiis";
                go.transform.position = new Vector3(gameObject.transform.parent.position.x - 0.5f + (i / 10.0f), gameObject.transform.parent.position.y, gameObject.transform.parent.position.z - Utils.RandomRange(0.3f, 0.3f + (Time.time - startTime)));
                go.transform.eulerAngles = gameObject.transform.parent.eulerAngles;
            }
        }
    }
}

/*
 * Schedules its own removal unless the player-speed-multiplier skill is active. Each fire system
 * emits only when the head slot holds RedBaron and the tutorial is complete.
 */
using UnityEngine;

public class FireFromBackEffect : MonoBehaviour
{
    public ParticleSystem[] fires;

    // Use this for initialization
    void Start()
    {
        if(!GameConstants.WearbaleItems.activeSkills.Exists(x => x.Id == "itemskill.playerspeedmultiplier"))
        {
            Destroy(gameObject);
        }
        foreach (ParticleSystem ps in fires)
        {
            // EmissionModule is a struct that wraps the particle system, so setting enabled on
            // this copy still changes the system.
            ParticleSystem.EmissionModule em = ps.emission;
            em.enabled = GameConstants.WearbaleItems.PuttedOnItems["head"].Id == "RedBaron" && GameConstants.Tutorial.isComplete;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}

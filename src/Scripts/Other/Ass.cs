/*
 * Runs only when the player's ID is Builder, checked once in Start. When the player comes within
 * 1.5625 units along Z, it sets hideAss, which stays set. It then removes the child SpawnObject
 * and shrinks assAnimation by step on every axis each physics step. Once the X scale reaches zero,
 * it destroys the animation, shadow and particle object and sets STOP.
 */
using UnityEngine;

public class Ass : MonoBehaviour {
    

    GameObject player;
    public GameObject assAnimation;
    public GameObject shadow;
    public GameObject particleSystem;
    bool isBuilder, hideAss, STOP;
    SpawnObject assSpawn;
    float step = 0.05f;

    // Use this for initialization
    void Start () {
        isBuilder = GameConstants.Player.ID.Equals("Builder");
        player = GameObject.FindGameObjectWithTag("Player");
        assSpawn = GetComponentInChildren<SpawnObject>();
    }

	void FixedUpdate () {
        if (STOP) { return; }
        if (!isBuilder)
            return;
        if (Mathf.Abs(transform.position.z - player.transform.position.z) < 1.5625f)
        {
            hideAss = true;
        }
        if (hideAss)
        {
            Destroy(assSpawn);
            assAnimation.transform.localScale = new Vector3(
                assAnimation.transform.localScale.x - step, 
                assAnimation.transform.localScale.y - step,
                assAnimation.transform.localScale.z - step);

            // A uniform scale of 1 reaches zero after about 20 physics steps of 0.05.
            if (assAnimation.transform.localScale.x <= 0)
            {
                STOP = true;
                Destroy(assAnimation);
                Destroy(shadow);
                Destroy(particleSystem);
            }
        }
    }
}

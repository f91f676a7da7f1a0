/*
 * Moves a coin toward the object tagged MoneyFinishEffect at 1000 units per second. Once the
 * integer parts of its x and y match the target's, it removes itself after a random number of
 * frames. All coins share one statically cached target lookup.
 */
using UnityEngine;

public class CoinEffect : MonoBehaviour
{
    private Animator animator;
    private static GameObject finish;

    // Use this for initialization
    void Start()
    {
        // The static cache lets one coin's lookup serve every later coin; if no object is found,
        // this coin keeps a null target and never moves.
        if (finish == null)
            finish = GameObject.FindGameObjectWithTag("MoneyFinishEffect");

        if (finish == null)
            return;

        animator = GetComponent<Animator>();
        animator.speed = 3.0f;

        if (!GameConstants.Settings.isSfxOn)
        {
            AudioSource audioSource = GetComponent<AudioSource>();

            if (audioSource != null)
            {
                audioSource.Stop();
            }
        }
    }


    private bool destroyMe = false;

    private void MoveToFinish()
    {
        float step = 1000 * Time.deltaTime;

        if (finish == null)
            return;

        transform.position = Vector3.MoveTowards(transform.position, finish.transform.position, step);

        // Truncated coordinates count as arrival: 12.9 and 12.1 both become 12, so the coin stops
        // anywhere inside the same unit cell as the target.
        if((int)transform.position.x == (int)finish.transform.position.x)
        {
            if((int)transform.position.y == (int)finish.transform.position.y)
            {
                destroyMe = true;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if(destroyMe)
        {
            // Both calls must return true in the same frame, so destruction comes a random number
            // of frames after arrival.
            if(Utils.RandomBool() && Utils.RandomBool())
            {
                Destroy(gameObject);
            }
        }
        else
        {
            MoveToFinish();
        }

    }
}

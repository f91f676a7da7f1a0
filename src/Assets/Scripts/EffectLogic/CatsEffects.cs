/*
 * Plays a particle burst at the player's position through a static singleton. Awake destroys the
 * object when no active skill has the id itemskill.catsmultiplier.
 */
using UnityEngine;

public class CatsEffects : MonoBehaviour
{
    public static CatsEffects Instance;

    public ParticleSystem catsPS;


    public static void ShowEffect()
    {
        // ShowEffect does nothing until some instance has run Awake.
        if (Instance != null)
        {
            Instance.catsPS.transform.position = Player.Instance.transform.position;
            Instance.catsPS.Play();
        }
    }

    private void Awake()
    {
        Instance = this;

        if (!GameConstants.WearbaleItems.activeSkills.Exists(x => x.Id == "itemskill.catsmultiplier"))
        {
            Destroy(gameObject);
        }
    }


    private void Start()
    {

    }

    private void Update()
    {

    }
}

using UnityEngine;

public class LawyersEffects : MonoBehaviour
{

    public static LawyersEffects Instance;
    public ParticleSystem lawyerPS;

    public static void ShowEffect()
    {
        if (Instance != null)
        {
            Instance.lawyerPS.transform.position = Player.Instance.transform.position;
            Instance.lawyerPS.Play();
        }
    }

    private void Awake()
    {
        Instance = this;
        if (!GameConstants.WearbaleItems.activeSkills.Exists(x => x.Id == "itemskill.lawyermultiplier"))
        {
            Destroy(gameObject);
        }
    }
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}

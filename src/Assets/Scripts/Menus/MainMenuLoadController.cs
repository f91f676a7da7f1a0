/*
 * Keeps one persistent main-menu object across scene loads and lets other code show, hide or query
 * it through static calls. The first instance to wake becomes Instance and either spawns the menu
 * prefab under itself or adopts an existing MainMenu object. Any later instance only re-shows that
 * shared menu.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenuLoadController : MonoBehaviour
{
    public static MainMenuLoadController Instance;
    public GameObject MainMenuPrefab;
    private GameObject _spawnedMainMenu;

    public static bool GetState()
    {
        if (Instance != null)
        {
            return Instance._spawnedMainMenu.activeSelf;
        }
        return false;
    }

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            // A controller already exists, so this copy only makes the shared menu visible and
            // skips the setup below.
            SetState(true);
            return;
        }
		if (MainMenu.Instance == null)
        {
            _spawnedMainMenu = Instantiate(MainMenuPrefab, transform);
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            _spawnedMainMenu = MainMenu.Instance.gameObject;
            SetState(true);
        }
    }

    public static void SetState(bool state)
    {
        // SetActive is called only when the state really changes; without an Instance the call
        // does nothing.
        if (Instance != null && state != Instance._spawnedMainMenu.activeSelf)
        {
            Instance._spawnedMainMenu.SetActive(state);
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

/*
 * A singleton that spawns the Flash prefab as its own child at a given position, starts the flash
 * and pulses the new object's scale. The prefab is loaded from Resources once and kept in a static
 * field.
 */
using UnityEngine;


public class FlashManager : MonoBehaviour
{
    protected static GameObject flashPrefab;

    protected float UpTime = 0.4f;
    protected float UpSize = 0.6f;
    protected float DownTime = 0.5f;

    public static FlashManager Instance { get; private set; }

    void Awake()
    {
        Instance = this;
        LoadPrefabs();
    }

    void LoadPrefabs()
    {
        // The static cache means only the first Awake across all instances loads the prefab.
        if (flashPrefab == null)
        {
            flashPrefab = Resources.Load<GameObject>("Prefabs/Effects/Flashes/Flash");
        }
    }

    public void FlashThere(Transform transformThere)
    {
        // Running Awake again claims the singleton for this object and loads the prefab if the
        // static cache is still empty.
        Awake();

        GameObject newFlash = Instantiate(flashPrefab, transform);
        newFlash.transform.position = transformThere.position;

        // FlashNow needs the prefab to carry a Flash component and a SpriteRenderer.
        Flash flash = newFlash.GetComponent<Flash>();
        flash.FlashNow();

        newFlash.transform.Pulsate(UpTime, UpSize, DownTime, 0, 1, 1.0f);
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
